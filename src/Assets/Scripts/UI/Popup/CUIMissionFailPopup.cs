/*
 * Runs the mission-fail popup, which lets the player continue for a gold price or quit to the
 * result state. SetVisible(true) calls Initialize, which resets the labels, the open tween, the ad
 * timer and the flags, and shows the Continue button. OnClickGameContinue spends m_priceContinue
 * gold when CheckPlayerGold passes, resets the timer jewels and leaves the state. If the player
 * lacks the gold, it swaps the Continue button for the ad gold button. After a rewarded ad,
 * SetResultAdmobReward starts a coroutine that waits for the ad manager's close flag, grants
 * m_priceContinue gold, saves, and brings back the Continue button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class CUIMissionFailPopup : CUIBase
{
	//---------------------------------------------------
	//SerializeField

	[SerializeField] private GameObject m_btnGameContinue;
	[SerializeField] private GameObject m_btnAdsGoldReceipt;

	[SerializeField] private UILabel m_labelDescription;

	[SerializeField] private UILabel m_labelMoves;
	[SerializeField] private UILabel m_labelContinue;
	[SerializeField] private UILabel m_labelGetGold;

	[SerializeField] private TweenScale m_MainTweenScale;

	/// <summary>
	/// Gold cost of one continue, and also the amount one ad reward grants.
	/// </summary>
	[SerializeField] private int m_priceContinue;

	/// <summary>
	/// Elapsed seconds (m_nowAdsRewardTime) and threshold (m_maxAdsRewardTime) for
	/// UpdateAdsTimeReward; Initialize sets them to 0 and 5.
	/// </summary>
	[SerializeField] private float m_nowAdsRewardTime;
	[SerializeField] private float m_maxAdsRewardTime;

	[SerializeField] private bool m_checkAdsDelayTime;

	[SerializeField] private bool m_checkAdsPopupOpen;
	/// <summary>
	/// Set when a gold check fails and the ad offer is shown; cleared when the ad result or failure
	/// comes back.
	/// </summary>
	[SerializeField] private bool m_checkGoldRewardAdsPopupOpen;


	//-----------------------------------------------------------------
	//PropertyMethod

	public bool AdsPopupOpen
	{
		get
		{
			return m_checkAdsPopupOpen;
		}
		set
		{
			m_checkAdsPopupOpen = value;
		}
	}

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
	}


	//-------------------------------------------------------------
	public void UpdateAdsTimeReward()
	{
		// Accumulates frame time. Once the total reaches m_maxAdsRewardTime, the gold ad button's
		// visibility follows CheckGoldRewardAdsRewardTime.
		m_nowAdsRewardTime += Time.deltaTime;

		if (m_nowAdsRewardTime >= m_maxAdsRewardTime)
		{
			m_nowAdsRewardTime -= 10;

			ActiveAdsGoldButton( true );

			if ( CAdvertisingTimeManager.Get.CheckGoldRewardAdsRewardTime() )
			{
				ActiveAdsGoldButton( true );
			}
			else
			{
				ActiveAdsGoldButton( false );
			}
		}
	}

	public void Initialize()
	{
		Debug.Log( "Initialize()" );

		InitializeText();

		// PlayForward followed by ResetToBeginning restarts the open-scale tween from its first
		// frame on every show.
		m_MainTweenScale.PlayForward();
		m_MainTweenScale.ResetToBeginning();

		m_nowAdsRewardTime = 0.0f;
		m_maxAdsRewardTime = 5.0f;
		m_checkAdsDelayTime = false;

		m_checkAdsPopupOpen = false;
		m_checkGoldRewardAdsPopupOpen = false;

		// Reassigned on every Initialize, so any price serialized in the inspector is replaced by
		// 500.
		m_priceContinue = 500;

		ActiveGameContinueButton( true );
		ActiveAdsGoldButton( false );

		// Shows the current gold total when the popup opens.
		SetGetGold();
	}

	private void InitializeText()
	{
		m_labelDescription.text = string.Empty;

		m_labelMoves.text = string.Empty;
		m_labelContinue.text = string.Empty;

		m_labelGetGold.text = string.Empty;

		//패각설정
		m_labelDescription.text = CDataScriptManager.Get.GetText( 1007 );

		m_labelMoves.text = CDataScriptManager.Get.GetText( 1008 );
		m_labelContinue.text = CDataScriptManager.Get.GetText( 1009 );
	}

	public void ActiveGameContinueButton( bool bCheck )
	{
		NGUITools.SetActive( m_btnGameContinue, bCheck );
	}

	public void ActiveAdsGoldButton( bool bCheck )
	{
		NGUITools.SetActive( m_btnAdsGoldReceipt, bCheck );
	}

	public override void SetVisible( bool visible )
	{
		base.SetVisible( visible );

		if ( visible )
		{
			Initialize();
		}
	}

	public void SetGetGold()
	{
		m_labelGetGold.text = string.Empty;

		// Shows the player's gold total; it is called again after the ad reward changes the gold.
		m_labelGetGold.text = CGameDataManager.Get.PlayerInfo.Gold.ToString();
	}

	public void SetPlayerData()
	{
		// A negative AddGold deducts the price. OnClickGameContinue calls this only after
		// CheckPlayerGold passes, so a balance of 700 becomes 200.
		CGameDataManager.Get.PlayerInfo.AddGold( -m_priceContinue );

		CGameDataManager.Get.SaveAccountData();
	}

	public void SetTimerJewelInit()
	{
		//타이머 초기화
		List<CEntityBase> entityList = CMapInfoManager.Get.GetJewelEntityList( CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock );

		// Gives each timer jewel on the current block its starting count back, via InitTimerCount,
		// before play continues.
		foreach ( CEntityBase pEntity in entityList )
		{
			CJewelEntity jewelEntity = pEntity as CJewelEntity;

			if ( CMapInfoManager.Get.IsTimer( jewelEntity.EntityObjectType ) )
			{
				jewelEntity.InitTimerCountJewel( jewelEntity.InitTimerCount );
			}
		}
	}

	public void SetResultAdmobReward()
	{
		Debug.Log( "SetResultAdmobReward()" );

		StartCoroutine( StartResultAdmobReward() );
	}

	IEnumerator StartResultAdmobReward()
	{
		Debug.Log( "1 - StartResultAdmobReward()" );

		// Polls once per frame until the ad manager reports that the rewarded ad has closed. The
		// flag is then set back to false, so the next ad's close is detected afresh.
		while ( !CAdmobManager.Get.isRewardADShowClose )
		{

			yield return null;
		}
		Debug.Log( "2 - StartResultAdmobReward()" );

		m_checkGoldRewardAdsPopupOpen = false;
		CAdmobManager.Get.isRewardADShowClose = false;

		// The reward equals the continue price, so one ad funds exactly one continue at 500.
		CGameDataManager.Get.PlayerInfo.AddGold( m_priceContinue );


		ActiveAdsGoldButton( false );
		ActiveGameContinueButton( true );

		CGameDataManager.Get.SaveAccountData();

		SetGetGold();


		// This runs only while NetworkConnect is already true, so it can clear the flag when the
		// device is offline but never set it back.
		if ( CGameDataManager.Get.NetworkConnect )
		{
			if ( Application.internetReachability == NetworkReachability.NotReachable )
			{
				CGameDataManager.Get.NetworkConnect = false;
			}
			else
			{
				CGameDataManager.Get.NetworkConnect = true;
			}
		}

		yield return null;
	}

	public bool CheckPlayerGold()
	{
		bool enoughGold = false;

		// Equality counts as enough: 500 gold against a price of 500 returns true.
		if ( CGameDataManager.Get.PlayerInfo.Gold >= m_priceContinue )
		{
			enoughGold = true;
		}

		return enoughGold;
	}

	public void FaileAdmobReward()
	{
		Debug.Log( "FaileAdmobReward()" );

		m_checkGoldRewardAdsPopupOpen = false;
	}

	//----------------------------------------------------------
	//--Button

	public void OnClickClose()
	{
		Debug.Log( "OnClickClose()" );

		// Ignores the tap while more than one finger is down; the other button handlers use the
		// same guard.
		if ( Input.touchCount > 1 )
		{
			return;
		}
	}

	public void OnClickGameContinue()
	{
		Debug.Log( "OnClickGameContinue()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}

		// Continue is refused without feedback while NetworkConnect is false.
		if ( !CGameDataManager.Get.NetworkConnect )
		{
			return;
		}

		//골드가 충분한지 체크해주어야 한다.

		if ( CheckPlayerGold() )
		{
			CGameDataManager.Get.InGameContinueState = true;

			SetPlayerData();

			SetTimerJewelInit();

			CStateManager.Get.OutState( E_PositionState.eNone );
		}
		else
		{
			// Not enough gold: hides Continue and shows the ad gold button. The ad reward
			// coroutine later reverses this swap.
			ActiveGameContinueButton( false );
			m_checkGoldRewardAdsPopupOpen = true;

			ActiveAdsGoldButton( true );
		}
	}

	public void OnClickGameQuit()
	{
		Debug.Log("OnClickGameQuit()");

		if (Input.touchCount > 1)
		{
			return;
		}

		CGameDataManager.Get.GameResult = false;

		// Quitting marks the game as lost and enters the result state with the current state
		// passed along; OnMessageMissionFailPopup does the same.
		CStateManager.Get.InState( E_PositionState.eResultManager, CStateManager.Get.m_pPositionState.m_eNowState, true );
	}

	public void OnMessageMissionFailPopup()
	{
		Debug.Log( "OnMessageMissionFailPopup()" );

		CGameDataManager.Get.GameResult = false;

		CStateManager.Get.InState( E_PositionState.eResultManager, CStateManager.Get.m_pPositionState.m_eNowState, true );
	}

	//Move 광고를 불러온다.
	public void OnClickShowAds()
	{
		Debug.Log( "OnClickShowAds()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}

		CAdmobManager.Get.RewardShow();
	}

	public void OnClickAdsClose()
	{
		Debug.Log( "OnClickAdsClose()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}

		ActiveAdsGoldButton( false );
	}
}
