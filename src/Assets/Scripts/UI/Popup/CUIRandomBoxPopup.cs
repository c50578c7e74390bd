/*
 * Runs a reward box shown during play. SetVisible(true) calls Initialize, which rolls one of five
 * reward types, resets the Spine twinkle to "idle" and enables the click button. A click hides the
 * button, plays the "ing" animation and a sound, and starts a timer that Update advances. After
 * m_maxPlayTime seconds, OnFinishAnimation applies the reward by turning one or two random normal
 * jewels on the current block into line or bomb jewels, then leaves the state.
 */
using System.Collections.Generic;
using UnityEngine;

using Spine.Unity;

public sealed class CUIRandomBoxPopup : CUIBase
{
	//---------------------------------------------------
	//SerializeField

	[SerializeField] private GameObject m_clickButton;
	[SerializeField] private SkeletonAnimation spine_Twinkle;

	/// <summary>
	/// Click-to-reward timer: elapsed seconds, the limit (2 s from Initialize) and whether it is
	/// running.
	/// </summary>
	private float m_nowPlayTime;
	private float m_maxPlayTime;
	private bool m_checkPlayTime;



	/// <summary>
	/// Rolled by InitializeRewardItemType and read by CreateRandomItem when the animation finishes.
	/// </summary>
	[SerializeField] private E_InGameRewardItemType m_eInGameRewardItemType = E_InGameRewardItemType.eNone;



	//-------------------------------------------------------
	//Method
	private void Awake() 
	{
	}


	private void Start()
	{
	}

	private void Update()
	{
		// The timer runs only between a click and the finish. The flag and elapsed time are reset
		// before OnFinishAnimation, so it fires once per click.
		if ( m_checkPlayTime )
		{
			m_nowPlayTime += Time.deltaTime;

			if ( m_nowPlayTime >= m_maxPlayTime )
			{
				m_checkPlayTime = false;
				m_nowPlayTime = 0;

				OnFinishAnimation();
			}
		}
	}

	//------------------------------------------------------------
	public void ActiveClickButton( bool bCheck )
	{
		NGUITools.SetActive( m_clickButton, bCheck );
	}


	public void Initialize()
	{
		Debug.Log( "Initialize()" );

		m_nowPlayTime = 0.0f;
		m_maxPlayTime = 2.0f;
		m_checkPlayTime = false;

		InitializeRewardItemType();
		InitSpineTwinkle();
		ActiveClickButton( true );

		
		//설정

		SetAdsRandomItem();
	}

	public void InitSpineTwinkle()
	{
		NGUITools.SetActive( spine_Twinkle.gameObject, true );

		// Track 0, non-looping, so the twinkle stops on the last frame of "idle".
		spine_Twinkle.AnimationState.SetAnimation( 0, "idle", false );
	}

	public void PlaySpineTwinkle()
	{
		NGUITools.SetActive( spine_Twinkle.gameObject, true );

		spine_Twinkle.AnimationState.SetAnimation( 0, "ing", false );
	}

	private void InitializeRewardItemType()
	{
		// The integer Range excludes its maximum, so nRand is 0 to 4. Each case has a 1 in 5
		// chance, and the default branch is never reached.
		int nRand = Random.Range( 0, 5 );

		switch ( nRand )
		{
			case 0:
				m_eInGameRewardItemType = E_InGameRewardItemType.eOneLineBomb_x1;
				break;
			case 1:
				m_eInGameRewardItemType = E_InGameRewardItemType.e3x3Bomb_x1;
				break;
			case 2:
				m_eInGameRewardItemType = E_InGameRewardItemType.eOneLineBomb_x2;
				break;
			case 3:
				m_eInGameRewardItemType = E_InGameRewardItemType.e3x3Bomb_x2;
				break;
			case 4:
				m_eInGameRewardItemType = E_InGameRewardItemType.eOneLineBombOr3x3Bomb_x1;
				break;
			default:
				m_eInGameRewardItemType = E_InGameRewardItemType.eOneLineBomb_x1;
				break;
		}
	}

	//--UIBase
	public override void SetVisible( bool visible )
	{
		base.SetVisible(visible);

		if ( visible )
		{
			Initialize();
		}
	}


	public void SetAdsRandomItem()
	{
	}

	//패각설정
	//겹치지 않도록 한다.

	private CJewelEntity GetRandomNormalJewel( CJewelEntity pCheckJewelEntity )
	{
		// Draws random entries from the current block's jewel list until one passes every filter.
		List<CEntityBase> entityList = CMapInfoManager.Get.GetJewelEntityList( CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock );

		CJewelEntity pJewelEntity = null;

		int nCnt = 0;
		bool randomJewelState = true;

		while ( randomJewelState )
		{
			nCnt++;
			// Stops after 1000 draws and returns null, for example on a block with no normal
			// jewels left.
			if ( nCnt > 1000 )
			{
				Debug.LogError( "nCnt > 1000" );
				return null;
			}

			//랜덤 설정
			int nRandJewelIndex = Random.Range( 0, entityList.Count );
			CJewelEntity pRandomJewel = entityList[ nRandJewelIndex ] as CJewelEntity;

			// Entries that are not CJewelEntity are skipped, and they still count toward the cap.
			if ( pRandomJewel == null )
			{
				Debug.LogError( "pRandomJewel == null" );
				continue;
			}

			//타행성을 얻었으면 완전 제외 처리
			if ( CMapInfoManager.Get.IsNormalJewel( pRandomJewel.EntityObjectType ) == false )
			{
				continue;
			}

			//방금 얻어진 무언가가 있으면 해당 오브젝트는 제외
			if ( pCheckJewelEntity != null )
			{
				// Skips the jewel passed in, so the two-jewel rewards convert two different
				// jewels.
				if ( pRandomJewel == pCheckJewelEntity )
				{
					continue;
				}
			}

			//돌과 합쳐져 있으면서 타이머 같은걸로 돌이 파괴될 수 있는 상태이면 제외
			if ( CMapInfoManager.Get.GetTileInObstacleList( pRandomJewel.AreaIndex, pRandomJewel.TileIndex ).Count > 0 &&
				CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind( E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual ) )
			{
				// Skips jewels whose tile holds an obstacle whenever the last-obstacle check
				// against eBlockingFloor passes.
				continue;
			}

			if ( CMapInfoManager.Get.IsNormalJewel( pRandomJewel.EntityObjectType ) == false )
			{
				continue;
			}

			pJewelEntity = pRandomJewel;
			break;
		}

		return pJewelEntity;
	}

	//기본적으로 지금 랜덤으로 한가지만 받는다.
	private void CreateRandomItem()
	{
		List<CEntityBase> entityList = CMapInfoManager.Get.GetJewelEntityList( CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock );

		CJewelEntity pJewelEntity1 = null;
		// The first pick has no exclusion. If it returns null, no reward is applied at all.
		pJewelEntity1 = GetRandomNormalJewel( null );

		if ( pJewelEntity1 == null )
		{
			return;
		}

		//for test
		Debug.Log(     "pJewelEntity1.EntityObjectType = "     + pJewelEntity1.EntityObjectType );
		//m_eInGameRewardItemType = E_InGameRewardItemType.e3x3Bomb_x2;
		//=======================================================
		switch ( m_eInGameRewardItemType )
		{
			case E_InGameRewardItemType.eOneLineBomb_x1:
				// ResetEntity swaps the jewel to its line type, and the twinkle marks the change
				// on the board.
				E_EntityObjectType tempObjectType1 = CMapInfoManager.Get.ChangeNormalJewelToHVLineJewel( pJewelEntity1.EntityObjectType );
				pJewelEntity1.ResetEntity( tempObjectType1 );
				pJewelEntity1.PlayTwinkle();
				break;
			case E_InGameRewardItemType.e3x3Bomb_x1:
				E_EntityObjectType tempObjectType2 = CMapInfoManager.Get.ChangeNormalJewelToBombJewel( pJewelEntity1.EntityObjectType );
				pJewelEntity1.ResetEntity( tempObjectType2 );
				pJewelEntity1.PlayTwinkle();
				break;
			case E_InGameRewardItemType.eOneLineBomb_x2:
				//하나 만듬 , 하나 선택하여 생성.
				//-------------------------
				E_EntityObjectType tempObjectType3 = CMapInfoManager.Get.ChangeNormalJewelToHVLineJewel( pJewelEntity1.EntityObjectType );
				pJewelEntity1.ResetEntity( tempObjectType3 );
				pJewelEntity1.PlayTwinkle();

				// Picks a second jewel that is not the first. If none is found, only one jewel is
				// converted.
				CJewelEntity pJewelEntity2 = GetRandomNormalJewel( pJewelEntity1 );

				if ( pJewelEntity2 != null )
				{
					tempObjectType3 = CMapInfoManager.Get.ChangeNormalJewelToHVLineJewel( pJewelEntity2.EntityObjectType );
					pJewelEntity2.ResetEntity( tempObjectType3 );
					pJewelEntity2.PlayTwinkle();
				}
				break;
			case E_InGameRewardItemType.e3x3Bomb_x2:
				//하나 만듬 , 하나 선택하여 생성.
				//-------------------------
				E_EntityObjectType tempObjectType4 = CMapInfoManager.Get.ChangeNormalJewelToBombJewel( pJewelEntity1.EntityObjectType );
				pJewelEntity1.ResetEntity( tempObjectType4 );
				pJewelEntity1.PlayTwinkle();

				CJewelEntity pJewelEntity3 = GetRandomNormalJewel( pJewelEntity1 );

				if ( pJewelEntity3 != null )
				{
					tempObjectType4 = CMapInfoManager.Get.ChangeNormalJewelToBombJewel( pJewelEntity3.EntityObjectType );
					pJewelEntity3.ResetEntity( tempObjectType4 );
					pJewelEntity3.PlayTwinkle();
				}
				break;
			case E_InGameRewardItemType.eOneLineBombOr3x3Bomb_x1:

				// A value of 0 to 99: below 50 gives a line jewel, otherwise a bomb, so each has
				// an even chance.
				int nRand = Random.Range( 0, 100 );

				if ( nRand < 50 ) //0.5
				{
					E_EntityObjectType tempObjectType = CMapInfoManager.Get.ChangeNormalJewelToHVLineJewel( pJewelEntity1.EntityObjectType );
					pJewelEntity1.ResetEntity( tempObjectType );
				}
				else
				{
					E_EntityObjectType tempObjectType = CMapInfoManager.Get.ChangeNormalJewelToBombJewel( pJewelEntity1.EntityObjectType );
					pJewelEntity1.ResetEntity( tempObjectType );
				}
				// The twinkle is shared by both branches, so it plays whichever type was chosen.
				pJewelEntity1.PlayTwinkle();
				break;
		}
	}
		
	//-----------------------------------------------------------------
	//--Button

	public void OnClickRandomBox()
	{
		Debug.Log("OnClickRandomBox()");

		if (Input.touchCount > 1)
		{
			return;
		}

		ActiveClickButton( false );

		// Update measures m_maxPlayTime, 2 s, from this moment and then calls OnFinishAnimation.
		m_checkPlayTime = true;
		PlaySpineTwinkle();
		CSoundManager.Get.PlaySound( Vector2.zero, "BonusItemCreate", 0.0f );
	}

	public void OnFinishAnimation()
	{
		Debug.Log( "OnFinishAnimation()" );

		// While game play is inactive, the reward is not applied and the popup state is not left.
		if ( !CMapInfoManager.Get.IsGamePlayAct )
		{
			return;
		}

		// Clears the in-game reward flag before the jewels are converted.
		CGameDataManager.Get.InGameRewardItem = false;

		//적용시키는 것으로 수정. 패각설정.
		CreateRandomItem();

		// Leaves the reward box state after the jewels have been converted.
		CStateManager.Get.OutState( E_PositionState.eNone );
	}
}
