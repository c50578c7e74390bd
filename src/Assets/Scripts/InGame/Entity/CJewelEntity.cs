/*
 * Drives one board piece (a jewel, a movable stone or a moving item) from creation to removal.
 * InitJewelEntity sets its type and image, and later calls change its type, start a move, or join
 * it to a merge group. Update then advances a state machine keyed on m_eEntityMoveState: falling
 * tile to tile, passing through portals, returning after a swap, merging into a special jewel,
 * detonating and being removed. All board-wide state lives in the CMapInfoManager singleton: tile
 * ownership, obstacle queries, the act delay and the active-entity list. Each piece claims and
 * releases tiles there as it moves.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CALRAROMessagePacket;


/// <summary>
/// Position and motion fields not declared here come from CEntityBase: m_nAreaIndex, m_nTileIndex,
/// m_vStart, m_vTarget, m_vDirect, m_fMoveSpeed, m_bArrid, m_eEntityMoveState, m_bActive and
/// m_pMainSprite.
/// </summary>
public class CJewelEntity : CEntityBase
{

	/// <summary>
	/// Concrete type, for example eJewel_H3. It picks the image in GetImageIndex and decides
	/// whether the piece counts as a bomb, a line jewel or a plain jewel.
	/// </summary>
	[SerializeField]
	E_EntityObjectType m_eCreateEntityObjectType = E_EntityObjectType.eNone;

	/// <summary>
	/// Colour family shared by the plain, line and bomb variants, for example eJewel_V3 maps to
	/// eJewel_3. It is written only as a side effect of GetImageIndex, so it stays eNone until an
	/// image has been chosen.
	/// </summary>
	[SerializeField]
	E_EntityObjectType m_eGroupEntityObjectType = E_EntityObjectType.eNone;

	/// <summary>
	/// Kind of match that created this merge. Update_ArrideMainCopuling reads it to pick the
	/// special type this jewel becomes.
	/// </summary>
	[SerializeField]
	E_JewelSuccessType m_eSuccessType = E_JewelSuccessType.eNone;


	/// <summary>
	/// SetImage places the sprite at z = -m_nDepth, which is -10 here.
	/// </summary>
	int m_nDepth = 10;
	/// <summary>
	/// Set by SetCopulList when this jewel takes over as merge leader. When the merge finishes,
	/// eCopulatingCheck uses it to release the tile recorded in the two fields below.
	/// </summary>
	bool m_bChangeCopulMain = false;

	int m_nChangeOldAreaIndex = -1;
	int m_nChangeOldTileIndex = -1;


	/// <summary>
	/// Other jewels merging into this one. AddCopulationEntity refuses bombs, and IsAllCopuling
	/// skips this jewel if it is in the list. The list is cleared once the merge resolves or is
	/// handed on by a bomb.
	/// </summary>
	[SerializeField]
	List<CJewelEntity> m_lstActCopulationEntity = new List<CJewelEntity>();

	[SerializeField]
	CAnimationControl m_pAnimCtrl;

	/// <summary>
	/// Orientation of the match. Get4x1ObjectType turns a horizontal match into a V type and a
	/// vertical one into an H type.
	/// </summary>
	bool m_bHorizontal = true;
	bool m_bTouchMain = false;

	bool m_bRemoved = false;
	public bool IsRemoved
	{
		get { return m_bRemoved; }
		set { m_bRemoved = value; }
	}

	/// <summary>
	/// Becomes true only through the MoveState setter when it is given eNormalBombStart. Writing
	/// m_eEntityMoveState directly leaves it unchanged, and nothing in this class clears it.
	/// </summary>
	public bool m_bDestroying = false;
	public bool IsDestroying
	{
		get { return m_bDestroying; }
	}


	/// <summary>
	/// State saved by PlayCreating before it switches to eAnimationPlaying;
	/// EndEvent_CreateJewelEntity restores it when the creation animation ends.
	/// </summary>
	E_EntityMoveState m_eAniEndEvent = E_EntityMoveState.eNone;

	public E_EntityObjectType EntityObjectType
	{
		get { return m_eCreateEntityObjectType; }
		set { m_eCreateEntityObjectType = value; }
	}


	/// <summary>
	/// Unlike direct writes to m_eEntityMoveState, this setter also marks the jewel as destroying
	/// when the state is eNormalBombStart.
	/// </summary>
	public E_EntityMoveState MoveState
	{
		get { return m_eEntityMoveState; }
		set {
			m_eEntityMoveState = value;
			if(m_eEntityMoveState == E_EntityMoveState.eNormalBombStart)
			{
				m_bDestroying = true;
			}
		}
	}

	public E_EntityObjectType GroupObjectType
	{
		get { return m_eGroupEntityObjectType; }
	}

	public E_JewelSuccessType SuccessType
	{
		get { return m_eSuccessType; }
		set { m_eSuccessType = value; }
	}

	public bool IsTouchMain
	{
		get { return m_bTouchMain; }
		set { m_bTouchMain = value; }
	}

	/// <summary>
	/// -1 means no pending target. CheckArridInit copies m_nTargetTileIndex into the tile index on
	/// arrival and then resets it to -1.
	/// </summary>
	int m_nTargetAreaIndex = -1;
	int m_nTargetTileIndex = -1;

	int m_nObstacleLevel = 0;
	public int ObstacleLevel
	{	
		get { return m_nObstacleLevel; }
		set { m_nObstacleLevel = value; }
	}

	/// <summary>
	/// While set, a detonation request in eNormalBombStart falls back to eStart. Update clears the
	/// flag after m_fWebSpiderDelayTime seconds.
	/// </summary>
	bool m_bWebSpiderDelayUse = false;
	float m_fWebSpiderDelayTick = 0;
	float m_fWebSpiderDelayTime = 0.1f;
	/// <summary>
	/// Write-only. Each assignment restarts the 0.1 second window, even when it is set to false.
	/// </summary>
	public bool IsWebSpiderDelayUse
	{
		set
		{ 
			m_bWebSpiderDelayUse = value;
			m_fWebSpiderDelayTime = 0.1f;
			m_fWebSpiderDelayTick = 0;
		}
	}


	/// <summary>
	/// Detonations left for a bomb jewel. eNormalBombStart decrements it after each blast. Example:
	/// starting at 2, the first blast leaves 1 and moves the bomb to eBombChecking; the second
	/// leaves 0 and the bomb is destroyed.
	/// </summary>
	public int m_nBombCount = 2;
	/// <summary>
	/// Radius of the square hit by Create_BombState. A range of 1 covers the 3x3 block around the
	/// bomb and doubles the effect scale.
	/// </summary>
	public int m_nBombStartRange = 1;


	/// <summary>
	/// 첫번째 합류 유무
	/// </summary>
	bool m_bCopulFirst = true;

	/// <summary>
	/// When set, this jewel spreads the fill-floor obstacle where it resolves, and line projectiles
	/// it fires carry the flag on.
	/// </summary>
	bool m_bFillQuestStart = false;
	public bool IsFillQuestStart
	{
		get { return m_bFillQuestStart;}
		set { m_bFillQuestStart = value; }
	}

	bool m_bFirstSuccessLineJewel = false;
	public bool IsFirstSuccessLineJewel
	{
		get { return m_bFirstSuccessLineJewel; }
		set { m_bFirstSuccessLineJewel = value; }
	}


	public int BombCount
	{
		get { return m_nBombCount; }
		set { m_nBombCount = value; }	
	}

	public int BombStartRange
	{
		get { return m_nBombStartRange; }
		set { m_nBombStartRange = value; }
	}

	[SerializeField]
	int m_nTimerCount = 0;
	/// <summary>
	/// 타이머 카운트
	/// </summary>
	public int TimerCount
	{
		get { return m_nTimerCount; }
	}

	/// <summary>
	/// Read by eEndTwinkleAnimation to stagger detonations by 0.05 seconds per count. The setter
	/// logs an error if it overwrites a positive value, but it still assigns the new value.
	/// </summary>
	int m_nEndCreateCount = 0;
	public int EndCreateCount
	{
		get { return m_nEndCreateCount; }
		set { 
			if(m_nEndCreateCount > 0)
			{
				Debug.LogError("m_nEndCreateCount = " + m_nEndCreateCount);
			}
			m_nEndCreateCount = value; 
		}
	}

	int m_nInitTimerCount = 0;
	public int InitTimerCount
	{
		get { return m_nInitTimerCount; }
	}

	/// <summary>
	/// m_fSecondDirectMoveTick counts up in eEndTwinkleAnimation until it reaches
	/// m_fSecondDirectMoveTime * m_nEndCreateCount. Example: a count of 4 detonates after 0.2
	/// seconds.
	/// </summary>
	float m_fSecondDirectMoveTick = 0;
	float m_fSecondDirectMoveTime = 0.05f;

	/// <summary>
	/// Create_BombState leaves jewels with this flag untouched.
	/// </summary>
	bool m_bEqualSuperBombState = false;
	public bool IsEqualSuperBombState
	{
		get { return m_bEqualSuperBombState; }
		set { m_bEqualSuperBombState = value; }
	}


	bool m_bArridDelayInitCheck = false;

	/// <summary>
	/// Time spent in eArrideDelay. Update ends the delay after 1 second, and TargetPositionMove
	/// resets it whenever a move starts in eStart.
	/// </summary>
	float m_fArrideDelayTick = 0;

	void Start()
	{
	}

	/// <summary>
	/// 초기화 함수
	/// </summary>
	public void InitJewelEntity(E_EntityObjectType eEntityType, int nAreaIndex, int nTileIndex, int nObstacleLevel = 0)
	{
		// Starts inactive. The type and obstacle level must be assigned before GetImageIndex runs,
		// because the image index depends on both.
		IsActive = false;
		m_eEntityKind = E_EntityKind.eJewel;

		m_nAreaIndex = nAreaIndex;
		m_nTileIndex = nTileIndex;

		EntityObjectType = eEntityType;
		m_nObstacleLevel = nObstacleLevel;


		// Without a main sprite the method returns early, so the animation control and timer
		// display are never set up.
		InitSprite();
		if(m_pMainSprite == null)
		{		
			Debug.LogError("m_pMainSprite == null");
			return;
		}
		SetImage(GetImageIndex());


		// The animation control is taken from the same GameObject. It may be null; most callers
		// check for it, so animations are then skipped.
		m_pAnimCtrl = transform.GetComponent<CAnimationControl>();
		if(m_pAnimCtrl != null)
		{
			m_pAnimCtrl.MainSprite = m_pMainSprite;
			m_pAnimCtrl.InitAnimation();
		}

		if(eEntityType == E_EntityObjectType.eBlockingMoveAbleStone)
		{
			m_pMainSprite.depth = 6;
		}

		// Timer types switch their countdown display on here. ResetEntity only ever switches it
		// off.
		if(CMapInfoManager.Get.IsTimer(m_eCreateEntityObjectType))
		{
			InitTimerActive(true);
		}
	}

	/// <summary>
	/// 노말 -> 줄 , 줄 -> 폭탄 시 보석 유형 변경 함수
	/// </summary>
	/// <param name="eEntityType"></param>
	public void ResetEntity(E_EntityObjectType eEntityType)
	{
		// Changes the type in place, for example a plain jewel becoming a line jewel or a bomb.
		// Re-running GetImageIndex also refreshes the group type. The timer display is turned off
		// when the new type is not a timer type, and is left as it was otherwise.
		if(m_pMainSprite == null)
		{		
			Debug.LogError("m_pMainSprite == null");
			return;
		}

		this.EntityObjectType = eEntityType;
		SetImage(GetImageIndex());

		if(CMapInfoManager.Get.IsTimer(m_eCreateEntityObjectType) == false)
		{
			InitTimerActive(false);
		}
	}

	/// <summary>
	/// Looks the index up in the image table and applies the atlas and file name to the main
	/// sprite. It then re-applies the z depth, because the sprite's local z is reset from m_nDepth
	/// each time.
	/// </summary>
	void SetImage(int nImageIndex)
	{
		DImage pDImage = CDataScriptManager.Get.ImageTable.GetData(nImageIndex);
		if(pDImage != null)
        {
            SetItemImage(pDImage.AtlasName, pDImage.FileName, m_pMainSprite);
            Vector3 vLocal = m_pMainSprite.transform.localPosition;
            vLocal.z = -m_nDepth;
            m_pMainSprite.transform.localPosition = vLocal;
        }
        else
		{
			Debug.LogError("pDImage != null : m_eCreateEntityObjectType = " + m_eCreateEntityObjectType);
		}
	}

	/// <summary>
	/// Maps the concrete type to an image-table index and, as a side effect, sets
	/// m_eGroupEntityObjectType. Example: eJewel_H4 gives 10000204 with group eJewel_4. Types not
	/// listed return 0 and leave the group unchanged, so SetImage then logs an error.
	/// </summary>
	public int GetImageIndex()
	{
		//                     E_GameAssetMasterID   E_EntityObjectType
		int nImageIndex = 0;

		switch (m_eCreateEntityObjectType) {
			case E_EntityObjectType.eJewel_1:
				nImageIndex = 10000101;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_1;
				break;
			case E_EntityObjectType.eJewel_2:
				nImageIndex = 10000102;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_2;
				break;
			case E_EntityObjectType.eJewel_3:
				nImageIndex = 10000103;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_3;
				break;
			case E_EntityObjectType.eJewel_4:
				nImageIndex = 10000104;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_4;
				break;
			case E_EntityObjectType.eJewel_5:
				nImageIndex = 10000105;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_5;
				break;
			case E_EntityObjectType.eJewel_6:
				nImageIndex = 10000106;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_6;
				break;


			case E_EntityObjectType.eJewel_H1:
				nImageIndex = 10000201;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_1;
				break;
			case E_EntityObjectType.eJewel_H2:
				nImageIndex = 10000202;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_2;
				break;
			case E_EntityObjectType.eJewel_H3:
				nImageIndex = 10000203;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_3;
				break;
			case E_EntityObjectType.eJewel_H4:
				nImageIndex = 10000204;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_4;
				break;
			case E_EntityObjectType.eJewel_H5:
				nImageIndex = 10000205;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_5;
				break;
			case E_EntityObjectType.eJewel_H6:
				nImageIndex = 10000206;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_6;
				break;


			case E_EntityObjectType.eJewel_V1:
				nImageIndex = 10000301;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_1;
				break;
			case E_EntityObjectType.eJewel_V2:
				nImageIndex = 10000302;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_2;
				break;
			case E_EntityObjectType.eJewel_V3:
				nImageIndex = 10000303;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_3;
				break;
			case E_EntityObjectType.eJewel_V4:
				nImageIndex = 10000304;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_4;
				break;
			case E_EntityObjectType.eJewel_V5:
				nImageIndex = 10000305;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_5;
				break;
			case E_EntityObjectType.eJewel_V6:
				nImageIndex = 10000306;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_6;
				break;


			case E_EntityObjectType.eJewel_B1:
				nImageIndex = 10000401;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_1;
				break;
			case E_EntityObjectType.eJewel_B2:
				nImageIndex = 10000402;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_2;
				break;
			case E_EntityObjectType.eJewel_B3:
				nImageIndex = 10000403;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_3;
				break;
			case E_EntityObjectType.eJewel_B4:
				nImageIndex = 10000404;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_4;
				break;
			case E_EntityObjectType.eJewel_B5:
				nImageIndex = 10000405;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_5;
				break;
			case E_EntityObjectType.eJewel_B6:
				nImageIndex = 10000406;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_6;
				break;
			case E_EntityObjectType.eJewel_TB1:
				nImageIndex = 10000701;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_1;
				break;
			case E_EntityObjectType.eJewel_TB2:
				nImageIndex = 10000702;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_2;
				break;
			case E_EntityObjectType.eJewel_TB3:
				nImageIndex = 10000703;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_3;
				break;
			case E_EntityObjectType.eJewel_TB4:
				nImageIndex = 10000704;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_4;
				break;
			case E_EntityObjectType.eJewel_TB5:
				nImageIndex = 10000705;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_5;
				break;
			case E_EntityObjectType.eJewel_TB6:
				nImageIndex = 10000706;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_6;
				break;

			case E_EntityObjectType.eJewel_SB:
				nImageIndex = 10000501;
				m_eGroupEntityObjectType = E_EntityObjectType.eJewel_SB;
				break;
			case E_EntityObjectType.eBlockingMoveAbleStone:
				// The obstacle level is added to the base index. Example: level 3 gives 10080103,
				// so each hit can show a different image.
				nImageIndex = 10080100 + m_nObstacleLevel;
				m_eGroupEntityObjectType = E_EntityObjectType.eBlockingMoveAbleStone;
				break;

			case E_EntityObjectType.eMovingItem:
				nImageIndex = 10100100;
				m_eGroupEntityObjectType = E_EntityObjectType.eMovingItem;
				break;
		}

		return nImageIndex;
	}

	/// <summary>
	/// Picks the line-jewel type for a four-in-a-row merge from the colour group. A horizontal
	/// match gives the V variant and a vertical one the H variant. Groups other than eJewel_1 to
	/// eJewel_6, such as eJewel_SB, give eNone.
	/// </summary>
	E_EntityObjectType Get4x1ObjectType()
	{
		E_EntityObjectType eChangeType = E_EntityObjectType.eNone;
		switch(m_eGroupEntityObjectType)
		{
			case E_EntityObjectType.eJewel_1:
			{
				if(m_bHorizontal == true)
				{
					eChangeType = E_EntityObjectType.eJewel_V1;
				}
				else
				{
					eChangeType = E_EntityObjectType.eJewel_H1;
				}
			}break;
			case E_EntityObjectType.eJewel_2:
			{
				if(m_bHorizontal == true)
				{
					eChangeType = E_EntityObjectType.eJewel_V2;
				}
				else
				{
					eChangeType = E_EntityObjectType.eJewel_H2;
				}
			}break;
			case E_EntityObjectType.eJewel_3:
			{
				if(m_bHorizontal == true)
				{
					eChangeType = E_EntityObjectType.eJewel_V3;
				}
				else
				{
					eChangeType = E_EntityObjectType.eJewel_H3;
				}
			}break;
			case E_EntityObjectType.eJewel_4:
			{
				if(m_bHorizontal == true)
				{
					eChangeType = E_EntityObjectType.eJewel_V4;
				}
				else
				{
					eChangeType = E_EntityObjectType.eJewel_H4;
				}
			}break;
			case E_EntityObjectType.eJewel_5:
			{
				if(m_bHorizontal == true)
				{
					eChangeType = E_EntityObjectType.eJewel_V5;
				}
				else
				{
					eChangeType = E_EntityObjectType.eJewel_H5;
				}
			}break;
			case E_EntityObjectType.eJewel_6:
			{
				if(m_bHorizontal == true)
				{
					eChangeType = E_EntityObjectType.eJewel_V6;
				}
				else
				{
					eChangeType = E_EntityObjectType.eJewel_H6;
				}
			}break;
		}

		return eChangeType;
	}

	/// <summary>
	/// Picks the bomb (B) variant for the colour group. Non-colour groups give eNone.
	/// </summary>
	E_EntityObjectType GetDoubleBombObjectType()
	{
		E_EntityObjectType eChangeType = E_EntityObjectType.eNone;
		switch(m_eGroupEntityObjectType)
		{
			case E_EntityObjectType.eJewel_1:
			{
				eChangeType = E_EntityObjectType.eJewel_B1;
			}break;
			case E_EntityObjectType.eJewel_2:
			{
				eChangeType = E_EntityObjectType.eJewel_B2;
			}break;
			case E_EntityObjectType.eJewel_3:
			{
				eChangeType = E_EntityObjectType.eJewel_B3;
			}break;
			case E_EntityObjectType.eJewel_4:
			{
				eChangeType = E_EntityObjectType.eJewel_B4;
			}break;
			case E_EntityObjectType.eJewel_5:
			{
				eChangeType = E_EntityObjectType.eJewel_B5;
			}break;
			case E_EntityObjectType.eJewel_6:
			{
				eChangeType = E_EntityObjectType.eJewel_B6;
			}break;
		}

		return eChangeType;
	}


	public void PlayDestroyAnimation()
	{
		if(m_pAnimCtrl != null)
		{
			m_pAnimCtrl.SetRemoveAnimationName(m_eCreateEntityObjectType);
			m_pAnimCtrl.PlayJewelDestroyAnimation();
		}
		
	}

	void InitTimerActive(bool bActive)
	{
		if(m_pAnimCtrl != null)
		{
			m_pAnimCtrl.InitActiveTimer(bActive);
		}
	}
	/// <summary>
	/// The count is recorded only when an animation control exists, so with no control TimerCount
	/// stays at its old value.
	/// </summary>
	public void InitTimerCountJewel(int nCount)
	{
		if(m_pAnimCtrl != null)
		{
			m_nInitTimerCount = nCount;
			m_nTimerCount = nCount;
			m_pAnimCtrl.SetTimerCount(m_nTimerCount);
		}
	}

	public void AddTimerCountJewel(int nAddCount)
	{
		if(m_pAnimCtrl != null)
		{
			m_nTimerCount += nAddCount;
			m_pAnimCtrl.SetTimerCount(m_nTimerCount);
		}
	}

    public void SetScale(float fScale)
    {
        if (m_pMainSprite != null)
        {
            Vector3 vScale = new Vector3(fScale, fScale, fScale);
            m_pMainSprite.transform.localScale = vScale;
        }
    }

	int m_nUseScaleState = 0;
	/// <summary>
	/// Either argument resets the sprite to full scale. Passing true also starts the pulse that
	/// Update runs between m_fUseScaleMin and m_fUseScaleMax at m_fUseScaleSpeed per second.
	/// Example: shrinking from 1.0 to 0.8 at 0.5 per second takes 0.4 seconds.
	/// </summary>
	public void SetUseScale(bool bUse)
	{
		if(bUse == true)
		{
			m_nUseScaleState = 1;
			SetScale(1);
		}
		else
		{
			m_nUseScaleState = 0;
			SetScale(1);
		}	
		m_fUseStartScale = 1.0f;
	}

	float m_fUseStartScale = 1.0f;
	float m_fUseScaleSpeed = 0.5f;
	float m_fUseScaleMin = 0.8f;
	float m_fUseScaleMax = 1.0f;

	/// <summary>
	/// 회전 애니메이션 시작
	/// </summary>
	public void PlayTwinkle()
	{		
		if(m_pAnimCtrl != null)
		{
			m_pAnimCtrl.PlayTwinkle();
		}
	}

	/// <summary>
	/// 회전 끝 애니메이션 시점
	/// </summary>
	public void PlayEndTwinkle()
	{	
	    if (m_pAnimCtrl != null)
		{
			m_pAnimCtrl.PlayEndTwinkle();
		}
	}


	/// <summary>
	/// 등장 애니메이션 시작
	/// </summary>
	public void PlayCreating()
	{
		// Saves the current state, parks the jewel in eAnimationPlaying so Update skips movement
		// checks, and has the animation call EndEvent_CreateJewelEntity to restore the saved
		// state. With no animation control nothing changes.
		if(m_pAnimCtrl != null)
		{
			IsActive = true;
			m_eAniEndEvent = m_eEntityMoveState;
			m_eEntityMoveState = E_EntityMoveState.eAnimationPlaying;
			m_pAnimCtrl.CreateJewel(EndEvent_CreateJewelEntity);
		}
	}

	public void PlayDroping()
	{
		if(m_pAnimCtrl != null)
		{
			m_pAnimCtrl.StartDroping(null);
		}
	}
	
	/// <summary>
	/// 보석의 터치에 의해 이동할 보석을 세팅한다.
	/// </summary>
	public void TargetChange(int nTargetTileIndex, E_EntityMoveState eEntityMoveState = E_EntityMoveState.eStart)
	{
        // Starts a straight move to the given tile's position at speed 600. Both z values are
        // zeroed before the direction is normalised, so the direction lies in the board plane. The
        // tile index is committed only when CheckArridInit sees the arrival.
        IsActive = true;
        m_eEntityMoveState = eEntityMoveState;

		m_nTargetTileIndex = nTargetTileIndex;
	  	m_vStart = transform.localPosition;
		m_vTarget = CMapInfoManager.Get.TileIndexToLocalPosition(nTargetTileIndex);

		m_vStart.z = 0;
		m_vTarget.z = 0;
		m_vDirect = m_vTarget - m_vStart;
		m_vDirect.Normalize();
		m_fMoveSpeed = 600;
	}
    /// <summary>
    /// Sets only the endpoints and direction; callers that need a different speed set m_fMoveSpeed
    /// after calling this.
    /// </summary>
    public void TargetPositionMove(E_EntityMoveState eEntityMoveState, Vector3 vTarget)
    {
        IsActive = true;

        m_eEntityMoveState = eEntityMoveState;
		m_vStart = this.transform.localPosition;
		m_vTarget = vTarget;

		m_vStart.z = 0;
		m_vTarget.z = 0;
		m_vDirect = m_vTarget - m_vStart;
		m_vDirect.Normalize();

		if(eEntityMoveState == E_EntityMoveState.eStart)
		{
			m_fArrideDelayTick = 0;
		}

	}

	E_Direction m_ePortalDirection = E_Direction.eDown;
	E_Direction m_ePortalEndDirection = E_Direction.eDown;

	Vector3 m_vPortalEndPosition = Vector3.zero;
	/// <summary>
	/// Portal moves take two legs of one tile each. The first leg moves from the current position
	/// in the entry direction. The second places the piece one tile before the exit position,
	/// opposite the exit direction, and moves it one tile back onto m_vPortalEndPosition. Example:
	/// with exit direction eDown and tile size 80, start = end + (0, 80) and target = start - (0,
	/// 80) = end.
	/// </summary>
	public void PortalPositionMove(E_EntityMoveState eEntityMoveState, bool bFirst)
	{
		IsActive = true;

		m_eEntityMoveState = eEntityMoveState;
		if(bFirst == true)
		{
			m_vStart = this.transform.localPosition;
		}
		else
		{
			Vector3 vTargetPortalEndPosition = m_vPortalEndPosition;
			switch (m_ePortalEndDirection)
			{
				case E_Direction.eLeft:
				vTargetPortalEndPosition += Vector3.right * CMapInfoManager.Get.TileSize;
				break;
				case E_Direction.eRight:
				vTargetPortalEndPosition += Vector3.left * CMapInfoManager.Get.TileSize;
				break;
				case E_Direction.eUp:
				vTargetPortalEndPosition += Vector3.down * CMapInfoManager.Get.TileSize;
				break;
				case E_Direction.eDown:
				vTargetPortalEndPosition += Vector3.up * CMapInfoManager.Get.TileSize;
				break;
			}
			m_vStart = vTargetPortalEndPosition;
			this.transform.localPosition = vTargetPortalEndPosition;
		}
	
		
		E_Direction eDirect = E_Direction.eNone;
		if(bFirst == true)
		{
			eDirect = m_ePortalDirection;
		}
		else
		{
			eDirect = m_ePortalEndDirection;
		}

		// A direction of eNone or any unlisted value leaves m_vTarget as it was.
		switch (eDirect)
		{
			case E_Direction.eLeft:
			{
				m_vTarget = m_vStart + Vector3.left * CMapInfoManager.Get.TileSize;
			}break;
			case E_Direction.eRight:
			{
				m_vTarget = m_vStart + Vector3.right * CMapInfoManager.Get.TileSize;
			}break;
			case E_Direction.eUp:
			{
				m_vTarget = m_vStart + Vector3.up * CMapInfoManager.Get.TileSize;
			}break;
			case E_Direction.eDown:
			{
				m_vTarget = m_vStart + Vector3.down * CMapInfoManager.Get.TileSize;
			}break;
		}
		
		m_vStart.z = 0;
		m_vTarget.z = 0;
		m_vDirect = m_vTarget - m_vStart;
		m_vDirect.Normalize();
	}

	/// <summary>
	/// 원래 돌아와야할 위치로 돌아오도록 지시한다.
	/// </summary>
	public void TargetReturn()
	{
		// m_nOldTileIndex is set by CheckArridInit when a move arrives. It is used up here, so a
		// second call without a new arrival logs an error and does nothing.
		if(m_nOldTileIndex == -1)
		{
			Debug.LogError("TargetReturn()::m_nOldTileIndex = -1");
			return;
		}

		IsActive = true;

		TargetChange(m_nOldTileIndex, E_EntityMoveState.eReturn);
		m_nOldTileIndex = -1;
	}


    public void StartBomb()
    {

    }

	/// <summary>
	/// Bomb jewels do not travel to the merge point. They get the success type and go straight to
	/// eNormalBombStart with two detonations. This is a direct field write, so m_bDestroying is not
	/// set. Other jewels head toward vTarget in eCopulatingStart at the speed already stored.
	/// </summary>
	public void SetCopulingTarget(E_JewelSuccessType eSuccessType, Vector3 vTarget, bool bHorizontal = true)
	{
		if(CMapInfoManager.Get.IsBomb(m_eCreateEntityObjectType) == true)
		{			
			m_eSuccessType = eSuccessType;
			m_eEntityMoveState = E_EntityMoveState.eNormalBombStart;
			m_nBombCount = 2;

			IsActive = true;

			if(eSuccessType == E_JewelSuccessType.eBox2x2)
			{
				m_nBombCount = 2;
			}

			return;
		}

		IsActive = true;
		m_eEntityMoveState = E_EntityMoveState.eCopulatingStart;
		m_eSuccessType = eSuccessType;
		m_bHorizontal = bHorizontal;
	  	m_vStart = transform.localPosition;

		m_vTarget = vTarget;

		m_vStart.z = 0;
		m_vTarget.z = 0;
		m_vDirect = m_vTarget - m_vStart;
		m_vDirect.Normalize();


		// 폭탄 발동 방식 변경 ( 폭탄 줄보석 만들어 졌을 때 움직이기 시작할 때 )
		if( CMapInfoManager.Get.IsLine4_HorV(m_eCreateEntityObjectType) == true)
		{
			CreateLineBombCheck(m_eCreateEntityObjectType);
		}
	}

	public void AddCopulationEntity(CJewelEntity pData)
	{
		if(CMapInfoManager.Get.IsBomb(pData.EntityObjectType) == true)
		{
			return;
		}

		IsActive = true;
		m_lstActCopulationEntity.Add(pData);
	}


	/// <summary>
	/// Makes this jewel the merge leader: it takes the success type, the target tile and every
	/// member except pOutJewel. It also remembers its current area and tile so eCopulatingCheck can
	/// release them once the merge resolves.
	/// </summary>
	public void SetCopulList(List<CJewelEntity> lstCopul, CJewelEntity pOutJewel, E_JewelSuccessType eSuccessType, int nTargetTileIndex)
	{
		m_eSuccessType = eSuccessType;
		m_nTargetTileIndex = nTargetTileIndex;

		m_bChangeCopulMain = true;

		m_nChangeOldAreaIndex = m_nAreaIndex;
		m_nChangeOldTileIndex = m_nTileIndex;

		foreach(CJewelEntity pJewelEntity in lstCopul)
		{
			if(pOutJewel == pJewelEntity)continue;
			m_lstActCopulationEntity.Add(pJewelEntity);
		}
	}

	int m_nMoveTargetAreaIndex = -1;

	/// <summary>
	/// True once every other member has reached eCopulatingAride. An empty list also gives true.
	/// </summary>
	bool IsAllCopuling()
	{
		bool bCheck = true;

		foreach(CJewelEntity pJewelEntity in m_lstActCopulationEntity)
		{
			if(pJewelEntity == this) continue;

			if(pJewelEntity.MoveState != E_EntityMoveState.eCopulatingAride)
			{
				bCheck = false;
				break;
			}
		}

		return bCheck;
	}


	/// <summary>
	/// 장애물 단계 조정
	/// </summary>
	public bool SetChangeStartObstacle()
	{
		// Lowers the obstacle level by one and returns true when it reaches zero or below.
		// Example: level 2 becomes 1, the image switches to the level-1 index, and the result is
		// false. The destroy effect plays on every call, using the level after the decrement.
		m_nObstacleLevel--;
		bool bState = false;
		if(m_nObstacleLevel > 0)
		{
			int nImageIndex = GetImageIndex();
			DImage pDImage = CDataScriptManager.Get.ImageTable.GetData(nImageIndex);
			if(pDImage != null)
			{
				SetItemImage(pDImage.AtlasName, pDImage.FileName, m_pMainSprite);
			}
		}	
		else
		{
			bState = true;
		}

		if(m_eCreateEntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone)
		{
			CSoundManager.Get.PlaySound(Vector3.zero, "MovingObstacleBreatk", 0);
		}
		
		PlayDestroyEffect();

		return bState;
	}

	/// <summary>
	/// 이펙트 발생 
	/// </summary>
	public void PlayDestroyEffect()
	{
		// The pool entity is reset before it is started, so a reused effect does not carry state
		// from its last use.
		CEffectEntity pEffectEntity = CMapInfoManager.Get.GetEffectEntity();
		pEffectEntity.Reset();
		pEffectEntity.InitStart(m_eCreateEntityObjectType, this.transform.localPosition, m_nObstacleLevel);
	}


	/// <summary>
	/// Runs after each movement step. On arrival it saves the current area and tile for
	/// TargetReturn and commits any pending target area or tile, then clears the pending values so
	/// they apply only once.
	/// </summary>
	void CheckArridInit()
	{
		if(m_bArrid == true)
		{
			m_nOldAreaIndex = m_nAreaIndex;
			m_nOldTileIndex = m_nTileIndex;
			if(m_nMoveTargetAreaIndex != - 1 )
			{
				m_nAreaIndex = m_nMoveTargetAreaIndex;
				m_nMoveTargetAreaIndex = -1;
			}
			if(m_nTargetTileIndex != -1)
			{
				m_nTileIndex = m_nTargetTileIndex;
				m_nTargetTileIndex = -1;

			}
			
			ResetTarget();
		}
	}

	/// <summary>
	/// 아이템 이동시 포탈에서 -> 일반 타일로 가는 이동 지정
	/// </summary>
	/// <param name="pNowTileEntity">포탈</param>
	/// <param name="pNextDirectTileEntity">일반 타일</param>
	public void SetSideTileMove(CTileEntity pNowTileEntity, CTileEntity pNextDirectTileEntity)
	{
		// Tile ownership moves to the next tile before the piece starts travelling, so other
		// pieces see that tile as taken at once. The speed of 800 is set after TargetPositionMove
		// because that method leaves the speed alone.
		if(pNowTileEntity.AreaIndex != pNextDirectTileEntity.AreaIndex)
		{
			m_nMoveTargetAreaIndex = pNextDirectTileEntity.AreaIndex;
		}
		if(pNowTileEntity.TileIndex != pNextDirectTileEntity.TileIndex)
		{
			m_nTargetTileIndex = pNextDirectTileEntity.TileIndex;
		}
		TargetPositionMove(E_EntityMoveState.eStart, pNextDirectTileEntity.transform.localPosition);
		m_fMoveSpeed = 800;

		pNowTileEntity.OwnerJewelEntity = null;
		pNextDirectTileEntity.OwnerJewelEntity = this;
	}

	/// <summary>
	/// Tries to start a one-tile fall. It returns true only when it has claimed the next tile,
	/// recorded the pending indices and started the move. Obstacle checks come first: the layer and
	/// type queries take no tile, so each must follow the list lookup for the tile being checked.
	/// </summary>
	bool IsNextDirectMoveAble(CTileEntity pNowTileEntity, int nLevel)
	{
		bool bState = false;

		if(CMapInfoManager.Get.GetTileInObstacleList(pNowTileEntity.AreaIndex, pNowTileEntity.TileIndex).Count > 0)
		{
			if(CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual) == true)
			{
				return false;
			}

			//거미줄과 큰 천막의 경우 이동을 할 수 없게 한다.
			if(CMapInfoManager.Get.IsEqualObstacleType(E_EntityObjectType.eSpiderWeb, E_EqualState.eEqual) == true 
				|| CMapInfoManager.Get.IsEqualObstacleType(E_EntityObjectType.eHigthTent, E_EqualState.eEqual) == true)
			{
				return false;
			}
		}


		CTileEntity pNextDirectTileEntity = null;
        // 포탈 타일이 아닐 경우
        if (pNowTileEntity.TileAreaInfo == null)
        {
			// A piece outside the area now in play waits while the creator for the following area
			// is still alive.
			if(m_nAreaIndex != CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock)
			{
				if(CMapInfoManager.Get.CurrentStageData.IsAliveNowAreaCreator(m_nAreaIndex + 1) == true)
				{
					return bState;
				}
			}

            pNextDirectTileEntity = pNowTileEntity.GetNextDirectTileEntity(nLevel);
        }
        // 포탈 타일일 경우
        else
        {
			// On a portal tile the next tile is the portal's exit. If the exit cannot be found,
			// the portal link is cleared and an ordinary neighbour is used instead.
			CTileEntity pCheckTileEntity = CMapInfoManager.Get.GetTileEntity(pNowTileEntity.TileAreaInfo.m_nAreaIndex, pNowTileEntity.TileAreaInfo.m_nTileIndex);
			if(pCheckTileEntity == null)
			{
				Debug.LogError("Portal Tile Error");
				pNowTileEntity.TileAreaInfo = null;
				pNextDirectTileEntity = pNowTileEntity.GetNextDirectTileEntity(nLevel);
			}
			else
			{
				pNextDirectTileEntity = pCheckTileEntity;
			}
        }

		if(pNextDirectTileEntity != null && pNextDirectTileEntity.AreaIndex != pNowTileEntity.AreaIndex)
		{
			// Moves into an area with a lower index are rejected.
			if(pNowTileEntity.AreaIndex > pNextDirectTileEntity.AreaIndex)
			{
				return false;
			}
		}

		if(pNextDirectTileEntity != null)
		{
			if(CMapInfoManager.Get.GetTileInObstacleList(pNextDirectTileEntity.AreaIndex, pNextDirectTileEntity.TileIndex).Count > 0)
			{
				if(CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual) == true)
				{
					return false;
				}
			}
		}

		if(pNextDirectTileEntity != null && pNextDirectTileEntity.IsActive && pNextDirectTileEntity.OwnerJewelEntity == null)
		{
			bState = true;

			if(pNowTileEntity.AreaIndex != pNextDirectTileEntity.AreaIndex)
			{
				m_nMoveTargetAreaIndex = pNextDirectTileEntity.AreaIndex;
			}
			if(pNowTileEntity.TileIndex != pNextDirectTileEntity.TileIndex)
			{
				m_nTargetTileIndex = pNextDirectTileEntity.TileIndex;
			}
			
			// 포탈 타일이 아닐 경우
			if(pNowTileEntity.TileAreaInfo == null)
			{
				// Bombs with one detonation or fewer left travel in eBombChecking, so they keep
				// checking whether they have settled before their next blast.
				if(CMapInfoManager.Get.IsBomb(m_eCreateEntityObjectType) == false)
				{
					TargetPositionMove(E_EntityMoveState.eStart, pNextDirectTileEntity.transform.localPosition);
				}
				else
				{
					if(m_nBombCount <= 1)
					{
						TargetPositionMove(E_EntityMoveState.eBombChecking, pNextDirectTileEntity.transform.localPosition);
					}
					else
					{
						TargetPositionMove(E_EntityMoveState.eStart, pNextDirectTileEntity.transform.localPosition);
					}
				}
				
			}
			// 포탈 타일일 경우
			else
			{
				m_ePortalDirection = pNowTileEntity.Direction[0];
				m_ePortalEndDirection = pNowTileEntity.TileAreaInfo.m_eDirection;

				m_vPortalEndPosition = pNextDirectTileEntity.transform.localPosition;

				PortalPositionMove(E_EntityMoveState.ePortalMoveStart, true);
			}
			m_fMoveSpeed = 800;

			pNowTileEntity.OwnerJewelEntity = null;
			pNextDirectTileEntity.OwnerJewelEntity = this;
		}

		return bState;
	}


	/// <summary>
	/// Looks ahead down the fall chain and returns true if an empty, active, unblocked tile can be
	/// reached. Occupied tiles are followed recursively. A goal tile, a missing next tile, an
	/// inactive tile or a blocking obstacle all give false. The recursion stops when it would step
	/// into another area at a higher tile index, or when two tiles in different areas point back at
	/// each other.
	/// </summary>
	bool IsNextDirectToEndNextLineMoveAble(CTileEntity pNowTileEntity, bool bDebug = false)
	{
		if(CMapInfoManager.Get.GetTileInObstacleList(pNowTileEntity.AreaIndex, pNowTileEntity.TileIndex).Count > 0)
		{
			if(CMapInfoManager.Get.IsEqualObstacleType(E_EntityObjectType.eGoalInPoint, E_EqualState.eEqual) == true)
			{
				return false;
			}
		}


		bool bState = true;
		CTileEntity pTargetDirectTileEntity = null;
        // 포탈 타일일 경우
        if (pNowTileEntity.TileAreaInfo != null)
        {
            pTargetDirectTileEntity = CMapInfoManager.Get.GetTileEntity(pNowTileEntity.TileAreaInfo.m_nAreaIndex, pNowTileEntity.TileAreaInfo.m_nTileIndex);
        }
        // 포탈 타일이 아닐 경우
        else
        {
			pTargetDirectTileEntity = pNowTileEntity.GetNextDirectTileEntity(0);
        }

		if(pTargetDirectTileEntity != null)
		{
			if(pTargetDirectTileEntity.AreaIndex != pNowTileEntity.AreaIndex && pTargetDirectTileEntity.TileIndex > pNowTileEntity.TileIndex)
			{
				return false;
			}

			if(CMapInfoManager.Get.GetTileInObstacleList(pTargetDirectTileEntity.AreaIndex, pTargetDirectTileEntity.TileIndex).Count > 0)
			{
				if(CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual) == true)
				{
					bState = false;
				}					
			}

			if(bState && pTargetDirectTileEntity.IsActive == true)
			{
				if(pTargetDirectTileEntity.OwnerJewelEntity == null)
				{
					bState = true;
				}
				else
				{
					if(pTargetDirectTileEntity.AreaIndex != pNowTileEntity.AreaIndex)
					{
						CTileEntity pTriangleCheck = pTargetDirectTileEntity.GetNextDirectTileEntity(0);
						if(pTriangleCheck != null && pTriangleCheck.AreaIndex == pNowTileEntity.AreaIndex && pTriangleCheck.TileIndex == pNowTileEntity.TileIndex)
						{
							return false;
						}
					}

					bState = IsNextDirectToEndNextLineMoveAble(pTargetDirectTileEntity, false);
				}
			}
			else if(bState && pTargetDirectTileEntity.IsActive == false)
			{
				bState = false;
			}
		}
		else
		{
			bState = false;
		}

		return bState;
	}

	/// <summary>
	/// 다음 이동 가능 유무 파악
	/// </summary>
	void CheckNextMoveAble(bool bArride)
	{
		// Idle pieces only: an active piece is skipped unless it is a bomb in eBombChecking.
		// Pieces in eStart or eEnd also wait while the manager's delay is in use.
		if(m_eEntityMoveState != E_EntityMoveState.eBombChecking )
		{
			if(m_bActive == true)
			{
				return;
			}
		}
		if(m_eEntityMoveState == E_EntityMoveState.eStart || m_eEntityMoveState == E_EntityMoveState.eEnd )
		{
			if(CMapInfoManager.Get.m_bUseDelay == true)
			{
				return;
			}
		}
		
     
		bool bState = false;
		CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(m_nAreaIndex, m_nTileIndex);
		if(pTileEntity == null)
		{
			return;
		}

		// Forcing the piece active first keeps it from being treated as idle while
		// IsNextDirectMoveAble runs.
		if(m_eEntityMoveState == E_EntityMoveState.eArrideDelay)
		{
			IsActive = true;
		}

		bState = IsNextDirectMoveAble(pTileEntity, 0);
		// bArride is true on the frame the piece landed. If it cannot fall further, it plays the
		// drop animation and leaves eArrideDelay at once instead of waiting out the 1 second
		// timer.
		if(bState == false && bArride == true)
		{
			PlayDroping();

			if(m_eEntityMoveState == E_EntityMoveState.eArrideDelay)
			{
				m_eEntityMoveState = E_EntityMoveState.eNone;

				IsActive = false;
				m_fArrideDelayTick = 0;
			}

		}
		
		
	}

	/// <summary>
	/// 줄 폭탄 줄 적용 체크 및 폭탄 생성
	/// </summary>
	void CreateLineBombCheck(E_EntityObjectType eType)
	{
		// nState 1 means a horizontal line jewel and fires left and right; 2 means vertical and
		// fires up and down. Any other type leaves nState at 0 and nothing happens.
		int nState = 0;
		if (CMapInfoManager.Get.IsLine4_H(eType) == true)
		{
			nState = 1;
		}
		else if (CMapInfoManager.Get.IsLine4_V(eType) == true)
		{
			nState = 2;
		}

		bool bFillChangeStart = false;
		bool bFillQuestStart = false;
		// On a fill-floor quest, the line spreads fill either because this jewel carries the flag
		// or because the manager reports fill along this row or column from the jewel's tile.
		if(CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
		{
			if(CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
			{
				if(IsFillQuestStart == true)
				{
					bFillQuestStart = true;
				}

				if(nState == 1)
				{
					bFillChangeStart = CMapInfoManager.Get.IsFillFloorLineH(m_nAreaIndex, m_nTileIndex);
				}
				else if(nState == 2)
				{
					bFillChangeStart = CMapInfoManager.Get.IsFillFloorLineV(m_nAreaIndex, m_nTileIndex);
				}
			}
		}

		if(nState > 0)
		{
			if(bFillChangeStart == true)
			{
				CMapInfoManager.Get.SetNowTileFill(m_nAreaIndex, m_nTileIndex);
			}

			CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(m_eCreateEntityObjectType), this);

			for(int i = 0; i < 2; i++)
			{
				E_Direction eDirect = E_Direction.eNone;
				if(nState == 1)
				{
					if(i == 0)
					{
						eDirect = E_Direction.eLeft;
					}
					else
					{
						eDirect = E_Direction.eRight;
					}
				}
				else if(nState == 2)
				{
					if(i == 0)
					{
						eDirect = E_Direction.eUp;
					}
					else
					{
						eDirect = E_Direction.eDown;
					}
				}

				// Each projectile gets the fill flag when either source applies, so fill keeps
				// spreading along the line.
				CProjectileEntity pProjectileEntity = CMapInfoManager.Get.CreateProjectile(E_ProjectileKind.eLineStraightBomb, m_nAreaIndex, this.transform.localPosition, -1);
				
				pProjectileEntity.SetDirectBomb(m_nAreaIndex, m_nTileIndex, eDirect, true);
			
				if(bFillChangeStart == true || bFillQuestStart == true)
				{
					pProjectileEntity.IsFillQuestStart = true;
				}
			}


		}
	}

	/// <summary>
	/// Works only from the manager's last-checked obstacle list, not from its parameters. Callers
	/// must run GetTileInObstacleList for the tile first. Outside a fill-floor quest it returns
	/// false.
	/// </summary>
	bool IsAreaToFillObstacle(int nAreaIndex, int nTileIndex)
	{
		bool bFillChangeStart = false;

		if(CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy
			&& CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
		{
			if(CMapInfoManager.Get.LastCheckObstacleEntity.Count > 0)
			{
				CObstacleEntity pObstacleEntity = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(true, E_EntityObjectType.eNone);
				if(pObstacleEntity.CreateEntityObjectType == E_EntityObjectType.eFillFloor)
				{
					bFillChangeStart = true;
				}
			}

		}
		else
		{
			return false;
		}

		return bFillChangeStart;
	}
	/// <summary>
	/// 폭탄 효과
	/// </summary>
	void Create_BombState()
	{
        //폭파 이펙트 생성
        float fScale = 1.0f;
        // Any range of 1 or more doubles the blast effect; a range of 0 keeps scale 1.
        if (m_nBombStartRange >= 1)
        {
            fScale = 2;
        }

		((CSceneInGame)CSceneManager.Get.CurrentScene).CreateBombEffect(this, fScale);


		bool bFillChangeStart = false;
		bool bScoreAdded = false;

		
		List<CJewelEntity> lstBombAreaJewel = new List<CJewelEntity>();
		

		// Splits the tile index into column and row, assuming a square board with sides of
		// TileLength. Example: TileLength 9, index 40 gives x=4 and y=4, so range 1 covers indices
		// 30-32, 39-41 and 48-50. Cells that fall off the board, such as column -1 for index 0,
		// are skipped.
		int nXTileIndex = m_nTileIndex % CMapInfoManager.Get.TileLength;
		int nYTileIndex = m_nTileIndex / CMapInfoManager.Get.TileLength;

		for(int x = -m_nBombStartRange; x <= m_nBombStartRange; x++)
		{
			for(int y = -m_nBombStartRange; y <= m_nBombStartRange; y++)
			{
				int nXIndex = nXTileIndex + x;
				int nYIndex = nYTileIndex + y;
				
				if(nXIndex < 0 || nXIndex >= CMapInfoManager.Get.TileLength)
				{
					continue;
				}
				if(nYIndex < 0 || nYIndex >= CMapInfoManager.Get.TileLength)
				{
					continue;
				}

				int nTileIndex = nYIndex * CMapInfoManager.Get.TileLength + nXIndex;
				
				// This lookup comes first because the obstacle and fill checks below take no tile
				// argument and work from the manager's last check.
				CMapInfoManager.Get.GetTileInObstacleList(m_nAreaIndex, nTileIndex);		
	
				if(IsAreaToFillObstacle(m_nAreaIndex, nTileIndex) == true)
				{
					bFillChangeStart = true;
				}

				if(CMapInfoManager.Get.LastCheckObstacleEntity.Count > 0)
				{		
					bool bSkipState = false;

					// When this check against eBlockingFloor passes, the tile's obstacle is still
					// hit, but the jewel on that tile is left alone.
					if(CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual, E_EntityObjectType.eNone))
					{
						bSkipState = true;
					}

					CObstacleEntity pObstacleEntity = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(false, E_EntityObjectType.eStarItem);
					if(pObstacleEntity != null)
					{
						pObstacleEntity.SetChangeStartObstacle();
					}

					if (bSkipState == true)
					{
						continue;
					}
				}
			
				CJewelEntity pJewelEntity = CMapInfoManager.Get.GetJewelEntity(m_nAreaIndex, nTileIndex) as CJewelEntity;
				if(pJewelEntity != null)
				{
					if(pJewelEntity.IsEqualSuperBombState == true)
					{
						continue;
					}

					if(pJewelEntity.EntityObjectType == E_EntityObjectType.eMovingItem)
					{
						continue;
					}


					// Jewels are listed before the active check, so fill floor later covers active
					// jewels in the blast too.
					lstBombAreaJewel.Add(pJewelEntity);

					
					if(pJewelEntity.IsActive == true)
					{
						continue;
					}

					if(CMapInfoManager.Get.IsBomb(pJewelEntity.m_eCreateEntityObjectType) && pJewelEntity.BombCount == 1)
					{
						Debug.LogError("CMapInfoManager.Get.IsBomb(pJewelEntity.m_eCreateEntityObjectType) == true && pJewelEntity.BombCount == 1");
					}
					else 
					{
						// The bomb's own tile is excluded. Only the tile index is compared,
						// because every tile here comes from the bomb's own area.
						if(pJewelEntity.TileIndex == m_nTileIndex)
						{
							continue;
						}

						if(pJewelEntity.MoveState == E_EntityMoveState.eNormalBombStart)
						{
							continue;
						}

						// A colour (SB) jewel caught in the blast is not destroyed directly; it
						// triggers an equal-jewel bomb with a random colour from its area.
						if(pJewelEntity.EntityObjectType == E_EntityObjectType.eJewel_SB)
						{

							E_EntityObjectType eEntityObjectType =  CMapInfoManager.Get.GetAreaRandomJewelType(pJewelEntity.AreaIndex, pJewelEntity, E_EntityObjectType.eJewel_SB);

							((CSceneInGame)CSceneManager.Get.CurrentScene).CreateEqualJewelBomb(eEntityObjectType, pJewelEntity.TileIndex, pJewelEntity.transform.localPosition);
						}
						else
						{
							// Going through the MoveState setter also marks the jewel as
							// destroying. Each jewel hit adds one level-based score and shows a
							// score popup.
							pJewelEntity.IsActive = true;
							pJewelEntity.MoveState = E_EntityMoveState.eNormalBombStart;
							pJewelEntity.SuccessType = E_JewelSuccessType.eNormalBomb;

							CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
							CMapInfoManager.Get.CreateScoreUI(pJewelEntity.transform.localPosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
							bScoreAdded = true;
						}
					}
				}

				
			}
		}

		if(bFillChangeStart == true)
		{
			foreach(CJewelEntity pJewelEntity in lstBombAreaJewel)
			{
				((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(pJewelEntity.AreaIndex, pJewelEntity.TileIndex, E_EntityObjectType.eFillFloor);
			}
		}

		// The score level goes up once per blast, however many jewels scored.
		if(bScoreAdded == true)
		{
			CGameDataManager.Get.m_pScoreInfo.AddLevel();
		}
	}

	/// <summary>
	/// 보석 합류 대표 폭파 준비 함수
	/// </summary>
	/// <returns></returns>
	bool Update_ArrideMainCopuling()
	{
		// Resolves a finished merge on the leader. A five-line makes it a colour jewel, a
		// four-line makes a line jewel, and a double three-line makes a bomb. A 2x2 box removes
		// the leader itself and spawns a target bomb that inherits the fill flag. Every non-null
		// member is removed from the board. The result is true if any member was removed; an
		// unlisted success type changes nothing and returns false.
		bool bCheck = false;
		switch (m_eSuccessType)
		{
			case E_JewelSuccessType.eLine5Length:
			{
				// 일반보석 -> 컬러보석
				ResetEntity(E_EntityObjectType.eJewel_SB);

				if(m_bFillQuestStart == true)
				{
					m_bFillQuestStart = false;
					((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(m_nAreaIndex, m_nTileIndex, E_EntityObjectType.eFillFloor);
				}



				foreach (CJewelEntity pJewelEntity in m_lstActCopulationEntity)
				{
					if(pJewelEntity == null)
					{
						Debug.LogError("m_lstActCopulationEntity : pJewelEntity == null");
						continue;
					}
					pJewelEntity.IsActive = false;
					CMapInfoManager.Get.RemoveJewelEntity(m_nAreaIndex, pJewelEntity);

					bCheck = true;
				}
			}break;
			case E_JewelSuccessType.eLine4Length:
			{
				ResetEntity(Get4x1ObjectType());

			
				if(m_bFillQuestStart == true)
				{
					m_bFillQuestStart = false;
					((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(m_nAreaIndex, m_nTileIndex, E_EntityObjectType.eFillFloor);
				}

				foreach (CJewelEntity pJewelEntity in m_lstActCopulationEntity)
				{
					if(pJewelEntity == null)
					{
						Debug.LogError("m_lstActCopulationEntity : pJewelEntity == null");
						continue;
					}
					pJewelEntity.IsActive = false;
					CMapInfoManager.Get.RemoveJewelEntity(m_nAreaIndex, pJewelEntity);

					bCheck = true;
				}
			}break;
			case E_JewelSuccessType.eDoubleLine3Length:
			{
				ResetEntity(GetDoubleBombObjectType());

			
				if(m_bFillQuestStart == true)
				{
					m_bFillQuestStart = false;
					((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(m_nAreaIndex, m_nTileIndex, E_EntityObjectType.eFillFloor);
				}

				foreach (CJewelEntity pJewelEntity in m_lstActCopulationEntity)
				{
					if(pJewelEntity == null)
					{
						Debug.LogError("m_lstActCopulationEntity : pJewelEntity == null");
						continue;
					}
					pJewelEntity.IsActive = false;
					CMapInfoManager.Get.RemoveJewelEntity(m_nAreaIndex, pJewelEntity);

					bCheck = true;
				}
			}break;
			case E_JewelSuccessType.eBox2x2:
			{
				CSoundManager.Get.PlaySound(Vector3.zero, "PickaxMove", 0);

				CMapInfoManager.Get.ResetTileOwner(m_nAreaIndex, m_nTileIndex, null, null);
				CMapInfoManager.Get.RemoveJewelEntity(m_nAreaIndex, this);
				((CSceneInGame)CSceneManager.Get.CurrentScene).CreateTargetBomb(m_nAreaIndex
					, m_nTileIndex, this.transform.localPosition, m_bFillQuestStart);

				foreach (CJewelEntity pJewelEntity in m_lstActCopulationEntity)
				{
					if(pJewelEntity == null)
					{
						Debug.LogError("m_lstActCopulationEntity : pJewelEntity == null");
						continue;
					}
					pJewelEntity.IsActive = false;
					CMapInfoManager.Get.RemoveJewelEntity(m_nAreaIndex, pJewelEntity);

					bCheck = true;
				}
			}break;
		}
	  	

		return bCheck;
	}

	/// <summary>
	/// Set in eBombChecking when the bomb first finds no room to fall, and cleared if room appears
	/// again. A second check that still finds no room sends the bomb back to eNormalBombStart.
	/// </summary>
	public bool m_bBombEnding = false;

	public float m_fBombDelayTick = 0;

	bool m_bIsEqualCheck = false;

	float m_fEndTwinkleTick = 0;
	float m_fEndTwinkleCheckTime = 1.0f;



	/// <summary>
	/// Steps toward m_vTarget at m_fMoveSpeed and clamps the last step so it never overshoots.
	/// Example: speed 800 and a frame of 0.02 s gives 16 units; with 10 left, it moves exactly 10
	/// and sets m_bArrid.
	/// </summary>
	void Update_PortalMove()
	{	
		m_bArrid = false;

		Vector3 vMove = m_vDirect * Time.deltaTime * m_fMoveSpeed;

		Vector3 vPosition = this.transform.localPosition; vPosition.z = 0;
		Vector3 vDistance = m_vTarget - vPosition;

		float fDistance = vDistance.magnitude;
		
		if(vMove.magnitude >= fDistance)
		{
			vMove = vDistance;

			m_bArrid = true;

		}

		this.transform.localPosition += vMove;
	}
	/// <summary>
	/// Set when a piece lands in the area in play. After 0.1 seconds Update registers it as an
	/// active entity and runs the star-item arrival quest check.
	/// </summary>
	bool m_bArrideAddActiveJewelStart = false;
	public bool IsArrideAddActiveJewelStart
	{
		get { return m_bArrideAddActiveJewelStart; }
		set { m_bArrideAddActiveJewelStart = value; }
	}
	float m_fArrideAddActiveCheckTick = 0.0f;
	/// <summary>
	/// Timers and effects run first, then the state switch, then the idle fall check. When the
	/// current scene is not the in-game scene, Update stops before the state switch; when there is
	/// no scene at all, it continues with pSceneInGame left null. bCheck records that the piece
	/// settled this frame and is passed to CheckNextMoveAble.
	/// </summary>
	void Update()
	{
		if(m_bArrideAddActiveJewelStart == true)
		{
			m_fArrideAddActiveCheckTick += Time.deltaTime;
			if(m_fArrideAddActiveCheckTick >= 0.1f)
			{
				m_bArrideAddActiveJewelStart = false;
				m_fArrideAddActiveCheckTick = 0.0f;
				CMapInfoManager.Get.AddActEntity(this);
				CMapInfoManager.Get.CheckStarItemArrideQuest(this);
			}
		}

		if(m_eEntityMoveState == E_EntityMoveState.eArrideDelay)
		{
			m_fArrideDelayTick +=  Time.deltaTime;
			if(m_fArrideDelayTick >= 1)
			{
				IsActive = false;
				m_fArrideDelayTick = 0;
				m_eEntityMoveState = E_EntityMoveState.eNone;
			}
			
		}
		// A piece with no state left cannot stay active; otherwise the board would never see it as
		// idle.
		if(m_eEntityMoveState == E_EntityMoveState.eNone && IsActive == true)
		{
			IsActive = false;
		}

		if(m_nUseScaleState == 1)
		{
			m_fUseStartScale -= Time.deltaTime * m_fUseScaleSpeed;
			if(m_fUseStartScale <= m_fUseScaleMin)
			{
				m_fUseStartScale = m_fUseScaleMin;
				m_nUseScaleState = 2;
			}
			this.SetScale(m_fUseStartScale);
		}
		else if(m_nUseScaleState == 2)
		{
			m_fUseStartScale += Time.deltaTime * m_fUseScaleSpeed;
			if(m_fUseStartScale >= m_fUseScaleMax)
			{
				m_fUseStartScale = m_fUseScaleMax;
				m_nUseScaleState = 1;
			}
			this.SetScale(m_fUseStartScale);
		}

		if(m_bWebSpiderDelayUse == true)
		{
			m_fWebSpiderDelayTick += Time.deltaTime;
			if(m_fWebSpiderDelayTick >= m_fWebSpiderDelayTime)
			{
				m_fWebSpiderDelayTick = 0;
				m_bWebSpiderDelayUse = false;
			}
		}

		// Moving pieces drop the selection pulse and go back to full scale.
		if(m_bActive == true && m_nUseScaleState != 0)
		{
			m_nUseScaleState = 0;
			SetScale(1);
		}

		CSceneInGame pSceneInGame = null;

		if(CSceneManager.Get.CurrentScene != null)
        {
            pSceneInGame = CSceneManager.Get.CurrentScene as CSceneInGame;
            if(pSceneInGame == null)
            {
                return;
            }
        }
       

		bool bCheck = false;  

		switch(m_eEntityMoveState)
		{
			case E_EntityMoveState.eStart:
			{
				if(CMapInfoManager.Get.m_bUseDelay == false)
				{
					if(CMapInfoManager.Get.m_bUseDelay == false)
					{
						Update_TargetMove();
					}
					
					CheckArridInit();
				}

				// During a jewel-swap event a landing ends in eEnd and keeps tile ownership, but
				// it does not start the next fall.
				if(CMapInfoManager.Get.m_eGamePlayEvent == E_GamePlayEvent.eJewelChangeStart)
				{
					if(m_bArrid == true)
					{
						IsActive = false;
						m_eEntityMoveState = E_EntityMoveState.eEnd;
						m_bArrid = false;
						CMapInfoManager.Get.ResetTileOwner(m_nAreaIndex, m_nTileIndex, this, null);

						CMapInfoManager.Get.SetActDelayTime();
					}
				}
				else
				{
					if(m_bArrid == true)
					{
						if(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock == m_nAreaIndex && CMapInfoManager.Get.GameAreaPlay == E_GameAreaPlay.eNow)
						{
							IsArrideAddActiveJewelStart = true;
						}

						bCheck = true;
						IsActive = false;
						m_eEntityMoveState = E_EntityMoveState.eNone;	
						m_bArrid = false;

						CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(m_nAreaIndex, m_nTileIndex);
						if(pTileEntity != null)
						{
							// If the look-ahead finds room further down, the piece waits in
							// eArrideDelay instead of counting as settled, so chains keep falling
							// without being marked as landed.
							bool bState = IsNextDirectToEndNextLineMoveAble(pTileEntity, false);
							if(bState == true)
							{
								bCheck = false;
								m_eEntityMoveState = E_EntityMoveState.eArrideDelay;
								m_fArrideDelayTick = 0;
							}
						}

						CMapInfoManager.Get.SetActDelayTime();
					}
				}				
			}break;
			case E_EntityMoveState.eReturn:
			{
				if(CMapInfoManager.Get.m_bUseDelay == false)
				{
					Update_TargetMove();
				}

				CheckArridInit();

				
				// The swapped-back piece reclaims its original tile and ends in eReturnEnd.
				if(m_bArrid == true)
				{
					m_bTouchMain = false;
					IsActive = false;
					m_eEntityMoveState = E_EntityMoveState.eReturnEnd;
					m_bArrid = false;
					CMapInfoManager.Get.ResetTileOwner(m_nAreaIndex, m_nTileIndex, this, null);
					
					
				}
			}break;
			case E_EntityMoveState.ePortalMoveStart:
			{
				Update_PortalMove();
				if(m_bArrid == true)
				{
					m_eEntityMoveState = E_EntityMoveState.ePortalMoveEnd;

					// Coordinates are truncated to whole units. If the first leg already ends on
					// the exit position, the move is complete; otherwise the second leg starts
					// from the exit side and the frame ends.
					if((int)m_vPortalEndPosition.x == (int)this.transform.localPosition.x
						&& (int)m_vPortalEndPosition.y == (int)this.transform.localPosition.y)
					{
						CheckArridInit();

						m_bArrid = false;


						bCheck = true;
						IsActive = false;
						m_eEntityMoveState = E_EntityMoveState.eNone;	
						if(CMapInfoManager.Get.IsBomb(m_eCreateEntityObjectType) == true)
						{
							Debug.LogError("m_eEntityMoveState = E_EntityMoveState.eNone");
						}

						m_bArrid = false;

						CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(m_nAreaIndex, m_nTileIndex);
						if(pTileEntity != null)
						{
							bool bState = IsNextDirectToEndNextLineMoveAble(pTileEntity, false);
							if(bState == true)
							{
								bCheck = false;
								m_eEntityMoveState = E_EntityMoveState.eArrideDelay;
								m_fArrideDelayTick = 0;
							}
						}

						if(m_eEntityMoveState == E_EntityMoveState.eNone)
						{
							if(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock == m_nAreaIndex)
							{
								m_bArrideAddActiveJewelStart = true;
							}
						}
					
						CMapInfoManager.Get.SetActDelayTime();
					}
					else
					{		
						m_bArrid = false;
						PortalPositionMove(E_EntityMoveState.ePortalMoveEnd, false);
						return;
					}
				}		
			}break;
			case E_EntityMoveState.ePortalMoveEnd:
			{
				Update_PortalMove();
				if(m_bArrid == true)
				{
					if(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock == m_nAreaIndex)
					{
						m_bArrideAddActiveJewelStart = true;
					}

					CheckArridInit();

					bCheck = true;
					IsActive = false;
					m_eEntityMoveState = E_EntityMoveState.eNone;	
					m_bArrid = false;

					CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(m_nAreaIndex, m_nTileIndex);
					if(pTileEntity != null)
					{
						bool bState = IsNextDirectToEndNextLineMoveAble(pTileEntity, false);
						if(bState == true)
						{
							bCheck = false;
							m_eEntityMoveState = E_EntityMoveState.eArrideDelay;
							m_fArrideDelayTick = 0;
						}
					}

					if(m_eEntityMoveState == E_EntityMoveState.eNone)
					{
						if(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock == m_nAreaIndex)
						{
							m_bArrideAddActiveJewelStart = true;
						}
					}	

					CMapInfoManager.Get.SetActDelayTime();
				}				
				else return;
			}break;
			case E_EntityMoveState.eCopulatingStart:
			{
				Update_TargetMove();

				CheckArridInit();
				
				// On the first frame with members, an infection-floor destroy quest is flagged to
				// start on the scene.
				if(m_bCopulFirst == true)
				{
					if(m_lstActCopulationEntity.Count > 0)
					{
						m_bCopulFirst = false;
						if(CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
						{
							if(CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionIceFloor ||
								CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor)
							{
								if(pSceneInGame != null)
								{
									pSceneInGame.IsDestroyObstacleQuestStart = true;
								}
							}
						}
					}
				}





				if(m_bArrid == true)
				{
					m_bArrid = false;
					
					// A piece with members is the leader: it claims its tile and waits in
					// eCopulatingCheck. A piece without members is an arriving member, and
					// IsAllCopuling waits for its eCopulatingAride.
					if(m_lstActCopulationEntity.Count > 0)
					{
						CMapInfoManager.Get.ResetTileOwner(m_nAreaIndex, m_nTileIndex, this, null);

						m_eEntityMoveState = E_EntityMoveState.eCopulatingCheck;
					}
					else
					{
						m_eEntityMoveState = E_EntityMoveState.eCopulatingAride;
					}

					CMapInfoManager.Get.SetActDelayTime();

					return;
				}
			}break;
			case E_EntityMoveState.eCopulatingCheck:
			{
				if(m_lstActCopulationEntity.Count > 0)
				{
				
					if(IsAllCopuling())
					{	
						CMapInfoManager.Get.SetActDelayTime();

						IsActive = false;
						m_eEntityMoveState = E_EntityMoveState.eNone;

						// When leadership was handed over, the old tile is freed and the leader's
						// current tile is claimed.
						if(m_bChangeCopulMain == true)
						{
							m_bChangeCopulMain = false;
							// 변경 처리 완료
							CMapInfoManager.Get.ResetTileOwner(m_nChangeOldAreaIndex, m_nChangeOldTileIndex, null, null);
							CMapInfoManager.Get.ResetTileOwner(m_nAreaIndex, m_nTileIndex, this, null);

						}

						CMapInfoManager.Get.RemoveObstacleEntity(m_nAreaIndex, TileIndex, false);
				

						bool bState = Update_ArrideMainCopuling();

						m_lstActCopulationEntity.Clear();
						if(pSceneInGame != null)
						{
							// In scene success states 2 and 3, a piece that has just become a
							// line, bomb or colour jewel detonates right away instead of settling.
							if(pSceneInGame.m_nSuccessState == 2 || pSceneInGame.m_nSuccessState == 3)
							{
								if(CMapInfoManager.Get.IsLine4_HorV(m_eCreateEntityObjectType) == true || CMapInfoManager.Get.IsBomb(m_eCreateEntityObjectType) == true || m_eCreateEntityObjectType == E_EntityObjectType.eJewel_SB)
								{
									IsActive = true;
									m_eEntityMoveState = E_EntityMoveState.eNormalBombStart;
									CMapInfoManager.Get.SetActDelayTime();
									return;
								}
							}
						}

						if(bState == true)
						{
							// A new line jewel is registered as active so the manager checks it
							// again.
							if(CMapInfoManager.Get.IsLine4_HorV(m_eCreateEntityObjectType) == true)
							{
								CMapInfoManager.Get.AddActEntity(this);
								CMapInfoManager.Get.SetActDelayTime();
							}
							return;
						}
					}
				}
			}break;
			case E_EntityMoveState.eMovingItemRemove:	
			{
				CMapInfoManager.Get.SetActDelayTime();

				IsActive = false;
				CMapInfoManager.Get.ResetTileOwner(m_nAreaIndex, m_nTileIndex, null, null);
				CMapInfoManager.Get.RemoveJewelEntity(m_nAreaIndex, this);
				return;
			}
			case E_EntityMoveState.eBombChecking:
			{
				// Once a bomb has no room to fall, it keeps moving for up to 1 second, counted by
				// m_fBombDelayTick, before its settled state is checked again.
				if(m_bBombEnding == true)
				{
					m_fBombDelayTick += Time.deltaTime;
					if(m_fBombDelayTick <= 1)
					{
						if(CMapInfoManager.Get.m_bUseDelay == false)
						{
							Update_TargetMove();
						}

						CheckArridInit();

						if(m_bArrid == true)
						{
							bCheck = true;
							m_bArrid = false;
						}

						break;
					}
				}

				IsActive = true;
				bool bStateCheck = false;

				if(CMapInfoManager.Get.m_bUseDelay == false)
				{
					Update_TargetMove();
				}

				CheckArridInit();

				CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(m_nAreaIndex, m_nTileIndex);
				if(pTileEntity != null)
				{
					bStateCheck = IsNextDirectToEndNextLineMoveAble(pTileEntity, false);
				}
			
				if(m_bArrid == true)
				{
					bCheck = true;
					m_bArrid = false;
				}

				
				// This takes two checks in a row: the first no-room result sets m_bBombEnding; a
				// second one, after the wait, detonates again. If room reappears, the flag clears
				// and the bomb keeps falling.
				if(m_bBombEnding == true)
				{
					if(bStateCheck == false)
					{
						m_eEntityMoveState = E_EntityMoveState.eNormalBombStart;
						return;
					}
					else
					{
						m_bBombEnding = false;
					}
				}
				else
				{
					if(bStateCheck == false)
					{
						m_bBombEnding = true;
					}
				}
			}break;
			case E_EntityMoveState.eNormalBombStart:
			{
				CMapInfoManager.Get.SetActDelayTime();


				// A spider web above the piece, or the short web delay, cancels the detonation and
				// sends the piece back to eStart.
				if(CMapInfoManager.Get.GetTileInObstacleList(m_nAreaIndex, m_nTileIndex).Count > 0)
				{
					if(CMapInfoManager.Get.IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb) == true)
					{
						m_eEntityMoveState = E_EntityMoveState.eStart;
						IsActive = false;
						return;
					}
				}

				if(m_bWebSpiderDelayUse == true)
				{
					m_eEntityMoveState = E_EntityMoveState.eStart;
					IsActive = false;
					return;
				}


				IsActive = true;
				m_eEntityMoveState = E_EntityMoveState.eAnimationPlaying;




				if(CMapInfoManager.Get.IsBomb(m_eCreateEntityObjectType) == true)
				{
					CSoundManager.Get.PlaySound((Vector3)Vector2.zero, "3x3BombDetonation" , 0); 
					// A detonating bomb hands its merge group to the first member, which becomes
					// the new leader, and gives up its tile.
					if(m_lstActCopulationEntity.Count > 0)
					{
						Debug.Log("m_eSuccessType = " + m_eSuccessType);
						m_lstActCopulationEntity[0].SetCopulList(m_lstActCopulationEntity, m_lstActCopulationEntity[0], m_eSuccessType, m_nTileIndex);
						m_lstActCopulationEntity.Clear();
						CMapInfoManager.Get.ResetTileOwner(m_nAreaIndex, m_nTileIndex, this, null);
					}

					Create_BombState();
					// While detonations remain, the bomb waits in eBombChecking and the delay
					// animation calls BombDelaying. The destroy quest is counted only after the
					// last blast.
					if(m_nBombCount > 0)
					{
						m_nBombCount--;
					}
					if(m_nBombCount >= 1)
					{
						m_eEntityMoveState = E_EntityMoveState.eBombChecking;
						m_pAnimCtrl.StartBombDelay(BombDelaying);
						
						break;
					}
					else
					{
						CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(m_eGroupEntityObjectType), this);
					}
				}
				else if(CMapInfoManager.Get.IsNormalJewel(m_eGroupEntityObjectType) == true)
				{
					if(CMapInfoManager.Get.IsLine4_HorV(m_eCreateEntityObjectType) == true)
					{
						CSoundManager.Get.PlaySound((Vector3)Vector2.zero, "OneLineDetonation1" , 0); 
						
						CreateLineBombCheck(m_eCreateEntityObjectType);

						CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(m_eGroupEntityObjectType), this);
					}
					else
					{

						CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(m_eGroupEntityObjectType), this);
					}
				}

				m_bRemoved = true;

				// The removal animation calls DestroyJewelEntity when it ends; until then the
				// piece sits in eAnimationPlaying.
				m_pAnimCtrl.StartDestroyJewel(m_eGroupEntityObjectType, m_eCreateEntityObjectType, DestroyJewelEntity);

				if(CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
				{
					if(CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionIceFloor ||
						CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor)
					{
						if(pSceneInGame != null)
						{
							pSceneInGame.IsDestroyObstacleQuestStart = true;
						}
					}
				}

				if(m_bFillQuestStart == true)
				{
					if(pSceneInGame != null)
					{
						pSceneInGame.CreateObstacle(m_nAreaIndex, m_nTileIndex, E_EntityObjectType.eFillFloor);
					}
				}
				return;
			}
			case E_EntityMoveState.eArrideDelay:
			{		
				bCheck = false;
				IsActive = false;
				CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(m_nAreaIndex, m_nTileIndex);
				if(pTileEntity != null)
				{
					// Each frame the piece rechecks the chain below it. When no room remains, it
					// settles in eNone and refreshes the act delay. Otherwise it stays here, or
					// its timer in Update ends the delay after 1 second.
					bool bState = IsNextDirectToEndNextLineMoveAble(pTileEntity, false);
					if(bState == false)
					{	
						bCheck = true;
						m_eEntityMoveState = E_EntityMoveState.eNone;	
						if(CMapInfoManager.Get.IsBomb(m_eCreateEntityObjectType))
						{
							Debug.LogError("m_eEntityMoveState = E_EntityMoveState.eNone");
						}
						CMapInfoManager.Get.SetActDelayTime();
					}
				}

			}break;
			case E_EntityMoveState.eShutffleStart:
			{
				// The shuffle shrinks the sprite at 4 units per second, from 1 to 0 in 0.25
				// seconds, then eShutffleReturn grows it back at the same rate.
				if(m_pMainSprite != null)
				{
					IsActive = true;
					float fScale = m_pMainSprite.transform.localScale.x;
					fScale -= Time.deltaTime * 4;
					if(fScale <= 0)
					{
						fScale = 0;

						m_eEntityMoveState = E_EntityMoveState.eShutffleReturn;
					}

					Vector3 vScale = new Vector3(fScale, fScale, fScale);
					m_pMainSprite.transform.localScale = vScale;
				}

			}return;
			case E_EntityMoveState.eShutffleReturn:
			{
				if(m_pMainSprite != null)
				{
					float fScale = m_pMainSprite.transform.localScale.x;
					fScale += Time.deltaTime * 4;

					if(fScale >= 1.0f)
					{
						IsActive = false;
						fScale = 1.0f;
						m_eEntityMoveState = E_EntityMoveState.eNone;	
						// Each piece that finishes growing sets the game event to eShuffleReturn.
						CMapInfoManager.Get.GamePlayEvent = E_GamePlayEvent.eShuffleReturn;
					}

					Vector3 vScale = new Vector3(fScale, fScale, fScale);
					m_pMainSprite.transform.localScale = vScale;


				}

			}return;
			case E_EntityMoveState.eEndTwinkleAnimation:
			{
				IsActive = true;
				CMapInfoManager.Get.SetUseLineProjectileDelay();

				CMapInfoManager.Get.IsGamePlayAct = false;
				if(pSceneInGame != null)
				{
					if(pSceneInGame.IsEndAnimationTime == true)
					{
						// Once the scene's end animation time starts, each piece waits in
						// proportion to its EndCreateCount, so the detonations go off one after
						// another.
						m_fSecondDirectMoveTick += Time.deltaTime;
						if(m_fSecondDirectMoveTick >= m_fSecondDirectMoveTime * m_nEndCreateCount)
						{
							m_eEntityMoveState = E_EntityMoveState.eNormalBombStart;	
						}
					}	
				}
				
			}return;
		}

		if(m_eEntityMoveState == E_EntityMoveState.eAnimationPlaying)
		{
			return;
		}

		// While any special animation is playing, no piece starts a new fall.
		if(CMapInfoManager.Get.m_bSpecialAnimationPlaying == true)
		{
			return;
		}	
		CheckNextMoveAble(bCheck);
	}

	public void EndEvent_CreateJewelEntity()
	{
		m_eEntityMoveState = m_eAniEndEvent;
	}


	/// <summary>
	/// Called back by the bomb delay animation. It keeps the bomb active and clears the arrival
	/// flag before the next checks.
	/// </summary>
	public void BombDelaying()
	{
		IsActive = true;
		m_bArrid = false;
	}


	/// <summary>
	/// Final step of the destroy animation. It refreshes the act delay and removes this piece from
	/// its area.
	/// </summary>
	public void DestroyJewelEntity()
	{
		CMapInfoManager.Get.SetActDelayTime();

		IsActive = false;
		CMapInfoManager.Get.RemoveJewelEntity(m_nAreaIndex, this);
	}
}
