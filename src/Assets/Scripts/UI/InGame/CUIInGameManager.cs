/*
 * Drives the in-game HUD: it fills the stage number, move count, stage point, star progress bar,
 * quest target slots and consumable item slots, and runs the rewarded-ad popup flow. It also
 * parents newly spawned entities under one container per entity kind. Update runs a per-frame
 * state machine keyed on CMapInfoManager.Get.GameAreaPlay that slides m_pEntityMain from one area
 * to the next. StartAreaMove begins the opening pan from the last area back to area 0, and
 * InitNextAreaMove starts a forward move, sometimes after a timed pass over obstacles.
 * SetVisible(true) calls Initialize, which resets the shared counters before the UI is rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class CUIInGameManager : CUIBase
{
	[SerializeField]
	private GameObject m_pMainEffectMng = null;

	[SerializeField]
	private CUIShowAdsPopup m_uiShowAdsPopup = null;

	[SerializeField]
	public UITable m_listTable;

	[SerializeField]
	private List<CUITargetSlot> m_listTargetSlot;

	[SerializeField]
	private List<CUIConsumeItemSlot> m_listConsumeItemSlot;

	[SerializeField]
	private UILabel m_labelStageNo;

	[SerializeField]
	private UILabel m_labelMoveCount;

	[SerializeField]
	private UILabel m_labelStagePoint;

	[SerializeField]
	private UIButton m_btnInGameOption;

	[SerializeField]
	private UIProgressBar m_ScoreProgressBar;

	[SerializeField]
	private GameObject m_starIcon1;

	[SerializeField]
	private GameObject m_starIcon2;

	[SerializeField]
	private GameObject m_starIcon3;

	[SerializeField]
	private GameObject[] m_consumeItem;

	[SerializeField]
	private CQuestData m_questData;

	[SerializeField]
	private CStageData m_stageData;

	[SerializeField]
	private TweenLabelCounter m_tweenCounterPoint = null;

	[SerializeField]
	private TweenAlpha m_tweenAlphaActionCount = null;

	[SerializeField]
	private TweenScale m_tweenScaleShuffle = null;

	[SerializeField]
	private int m_targetCount = 0;

	[SerializeField]
	private int m_stagePoint = 0;

	[SerializeField]
	public int m_selectItemIndex;

	[SerializeField]
	private bool m_checkRepositionNow;

	[SerializeField]
	private bool m_checkGameResult;

	[SerializeField]
	private bool m_checkAdsPopupOpen;

	[SerializeField]
	private GameObject m_pInGamePanel = null;

	[SerializeField]
	private GameObject m_pEntityMain = null;

	[SerializeField]
	private GameObject m_pJewelEntityMng = null;

	[SerializeField]
	private GameObject m_pObstacleEntityMng = null;

	[SerializeField]
	private GameObject m_pTileEntityMng = null;

	[SerializeField]
	private GameObject m_pProjectileEntityMng = null;

	[SerializeField]
	private GameObject m_pScoreMng = null;

	[SerializeField]
	private GameObject m_pEffectMng = null;

	/// <summary>
	/// Captured once in Awake, so InGamePanelPos reports where the panel stood at load time, not
	/// where it is now.
	/// </summary>
	private Vector3 m_vInGamePanel = Vector3.zero;

	private bool m_bAreaMovePlay = false;

	/// <summary>
	/// Index of the area the move is heading to. StartAreaMove counts it down toward 0, and each
	/// forward move counts it up by one.
	/// </summary>
	private int m_nMoveAreaIndex = 0;

	/// <summary>
	/// Movement speed in local units per second. At 60 fps one frame moves about 13.3 units.
	/// </summary>
	private float m_fAreaMoveSpeed = 800.0f;

	/// <summary>
	/// Unit direction of the current leg. It is normalized in CheckNextMoveAreaPosition after
	/// m_vTarget has been taken from the full offset.
	/// </summary>
	private Vector3 m_vMoveDir = Vector3.zero;

	/// <summary>
	/// Start and end local positions of the current leg. Their difference is the offset that
	/// eAreaMoveEnd subtracts again.
	/// </summary>
	private Vector3 m_vStart = Vector3.zero;

	private Vector3 m_vTarget = Vector3.zero;

	private bool m_bFirstInit = true;

	public bool m_testShuffle;

	private int m_nStarCount;

	/// <summary>
	/// Next batch key to process in m_dicAreaMoveDestroyObstacle during eAreaMoveStartDelay.
	/// </summary>
	private int m_nAreaMoveDestoryObstacleIndex = 0;

	/// <summary>
	/// Batches of obstacles keyed 0, 1, 2… in the order GetAllAreaObstacle found them. Each key
	/// holds the obstacles of one non-empty tile.
	/// </summary>
	Dictionary<int, List<CObstacleEntity>> m_dicAreaMoveDestroyObstacle = new Dictionary<int, List<CObstacleEntity>>();

	/// <summary>
	/// One batch is processed each time this many seconds pass, so three batches take about 0.15 s
	/// once all entities are idle.
	/// </summary>
	private float m_fRemoveObstacleCheckTime = 0.05f;
	private float m_fRemoveObstacleTick = 0.0f;


	public bool AdsPopupOpen { get { return m_checkAdsPopupOpen; } set { m_checkAdsPopupOpen = value; } }

	public Vector3 InGamePanelPos { get { return m_vInGamePanel; } }

	public bool IsAreaMovePlay { get { return m_bAreaMovePlay; } set { m_bAreaMovePlay = value; } }

	public int StarCount { get { return m_nStarCount; } }

	public bool CheckGameResult { get { return m_checkGameResult; } set { m_checkGameResult = value; } }

	public float AreaMoveSpeed { get { return m_fAreaMoveSpeed; } }

	public Vector3 AreaMoveDir { get { return m_vMoveDir; } }

	private void Awake()
	{
		m_vInGamePanel = m_pInGamePanel.transform.position;
	}

	void Start()
	{
		
	}

	public void Clear()
	{
		// GetComponentsInChildren returns the container itself plus every nested descendant.
		// Destroy only removes objects after the current frame, so the loop can still visit
		// children of objects it has already marked.
		Transform[] childs = m_pJewelEntityMng.transform.GetComponentsInChildren<Transform>();

		foreach(Transform child in childs)
		{
			if (child != m_pJewelEntityMng.transform)   // the container stays for the next jewels
				Destroy(child.gameObject);
		}
	}

	// 오브젝트들 드랍 중에 이동,소멸,떨어짐의 이펙트가 실행중 인지 체크 - 중간에 카메라가 최 상단으로 이동해야하기 때문에
	private bool IsActiveEntity()
	{
		// Jewels are scanned first, and projectiles are scanned only when no jewel is active. The
		// first active entity ends the search.
		bool isActiveEntity = false;

		List<CEntityBase> jewelList = CMapInfoManager.Get.GetJewelEntityAllList();
		foreach (CEntityBase entity in jewelList)
		{
			CJewelEntity jewelEntity = entity as CJewelEntity;
			if (jewelEntity.IsActive) { isActiveEntity = true; break; }
		}

		if (isActiveEntity == false)
		{
			List<CEntityBase> projectileList = CMapInfoManager.Get.GetEntityList(E_EntityKind.eProjectile);
			foreach (CEntityBase entity in projectileList)
			{
				CProjectileEntity projectileEntity = entity as CProjectileEntity;
				if (projectileEntity.IsActive) { isActiveEntity = true; break; }
			}
		}

		return isActiveEntity;
	}

	// Update is called once per frame
	void Update()
	{
		// Update does nothing unless IsAreaMovePlay is true, and InitStartAreaPos clears that
		// flag. The m_testShuffle check at the end is skipped in the same way.
		if (m_bAreaMovePlay == false)
			return;

		switch (CMapInfoManager.Get.GameAreaPlay)
		{
			case E_GameAreaPlay.eFirstStart:
				{
					// Each frame the step is speed × deltaTime along m_vMoveDir. When the step
					// reaches or passes the remaining distance, the entity snaps to m_vTarget, so
					// the leg never overshoots.
					float mag = m_fAreaMoveSpeed * Time.deltaTime;
					Vector3 value = m_vMoveDir * mag;
					float dis = (m_vTarget - m_pEntityMain.transform.localPosition).magnitude;

					if (value.magnitude >= dis)
					{
						m_pEntityMain.transform.localPosition = m_vTarget;

						// Legs run backwards from the last area toward area 0. With 3 areas the
						// legs are 2→1 and then 1→0, and when the index reaches 1 the pan is
						// finished.
						if (m_nMoveAreaIndex > 1)
						{
							m_nMoveAreaIndex--;
							// The arguments (index-1, index) make the direction area[index] −
							// area[index-1]. Shifting the root by this amount brings area index-1
							// to where area index was shown.
							CheckNextMoveAreaPosition(m_nMoveAreaIndex - 1, m_nMoveAreaIndex);
						}
						else
						{
							m_nMoveAreaIndex = 0;
							CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eNone;
							CSceneInGame scene = CSceneManager.Get.CurrentScene as CSceneInGame;
							scene.IsCameraMoving = false;
						}					 
					}
					else
					{
						m_pEntityMain.transform.localPosition += value;
					}
				}
				break;

			case E_GameAreaPlay.eAreaMoveStartDelay:
				{
					// Obstacle batches wait until no jewel or projectile is still moving, because
					// their effects must finish before the camera moves.
					if (IsActiveEntity())
						return;

					m_fRemoveObstacleTick += Time.deltaTime;

					if (m_fRemoveObstacleTick >= m_fRemoveObstacleCheckTime)
					{
						// Subtracting keeps the leftover time instead of resetting to zero. Even
						// so, at most one batch runs per frame.
						m_fRemoveObstacleTick -= m_fRemoveObstacleCheckTime; ;
						if (m_dicAreaMoveDestroyObstacle.ContainsKey(m_nAreaMoveDestoryObstacleIndex))
						{
							List<CObstacleEntity> listEntity = m_dicAreaMoveDestroyObstacle[m_nAreaMoveDestoryObstacleIndex];
							foreach (var obstacle in listEntity)
							{
								CTileEntity tileEntity = CMapInfoManager.Get.GetTileEntity(obstacle.AreaIndex, obstacle.TileIndex);

								// Each obstacle in the batch is handed the moving root so it can
								// take part in the move.
								obstacle.SetNextAreaMoveTmp(m_pEntityMain);
							}
						}
						else
						{
							// A missing key also ends the delay phase and starts the move, the
							// same way as the count check below.
							m_nAreaMoveDestoryObstacleIndex = 0;
							m_dicAreaMoveDestroyObstacle.Clear();

							// 이동 이펙트가 끝나면 다음 구역으로 실제 이동 시작
							CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eAreaMoveStart;
							m_nMoveAreaIndex++;
							CheckNextMoveAreaPosition(m_nMoveAreaIndex, m_nMoveAreaIndex - 1);
							return;
						}

						m_nAreaMoveDestoryObstacleIndex++;

						// Keys run from 0 with no gaps, so once the index reaches Count every
						// batch has run. With 3 batches the move starts on the tick that handles
						// key 2.
						if (m_nAreaMoveDestoryObstacleIndex >= m_dicAreaMoveDestroyObstacle.Count)
						{
							m_nAreaMoveDestoryObstacleIndex = 0;
							m_dicAreaMoveDestroyObstacle.Clear();

							// 이동 이펙트가 끝나면 다음 구역으로 실제 이동 시작
							CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eAreaMoveStart;
							// Forward move: index goes from i to i+1, and
							// CheckNextMoveAreaPosition(i+1, i) makes the direction area[i] −
							// area[i+1]. The root shifts the other way from the opening pan.
							m_nMoveAreaIndex++;
							CheckNextMoveAreaPosition(m_nMoveAreaIndex, m_nMoveAreaIndex - 1);
							return;
						}
					}
				}
				break;

			case E_GameAreaPlay.eAreaMoveStart:
				{
					float mag = m_fAreaMoveSpeed * Time.deltaTime;
					Vector3 value = m_vMoveDir * mag;
					float dis = (m_vTarget - m_pEntityMain.transform.localPosition).magnitude;

					// Same stepping and snapping as eFirstStart, but reaching the target leads to
					// eAreaMoveEnd instead of another leg.
					if (value.magnitude >= dis)
					{
						m_pEntityMain.transform.localPosition = m_vTarget;
						
						CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eAreaMoveEnd;
					}
					else
					{
						m_pEntityMain.transform.localPosition += value;
					}
				}
				break;

			case E_GameAreaPlay.eAreaMoveEnd:
				{
					CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eNone;
					CSceneInGame scene = CSceneManager.Get.CurrentScene as CSceneInGame;
					scene.IsCameraMoving = false;

					// Advances the play block, which GetAllAreaObstacle uses on the next move to
					// pick which block's tiles to scan.
					CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock++;

					// The full leg offset, not normalized. The root is moved back by it and the
					// same offset is passed to AllPositionReset, so the root ends each move where
					// it began.
					Vector3 pos = m_vTarget - m_vStart;
					m_pEntityMain.transform.localPosition -= pos;
					CMapInfoManager.Get.AllPositionReset(pos);
					CMapInfoManager.Get.InitNextAreaMoving();
				}
				break;
		}

		if(m_testShuffle)
		{
			m_testShuffle = false;
			SetShuffleState(true);
		}
	}

	public void UpdateGoldTween()
	{
		UpdateLabelCounterTween(m_tweenCounterPoint, m_stagePoint);
	}

	void UpdateLabelCounterTween(TweenLabelCounter target, int value)
	{
		// Counting starts from the value currently shown, so the label runs from its present
		// number to the new total rather than from zero.
		target.from = target.Value;
		target.to = value;
		target.ResetToBeginning(); target.Play();
	}

	public void Initialize()
	{
		// Initialize runs on every SetVisible(true), so each of the steps below repeats every time
		// the HUD is shown.
		CAdmobManager.Get.TopBannerShow();

		InitializeText();

		// 게임 초기화 시, 게임 오버 상태 체크 상태 활성화
		m_checkGameResult = true;
		// 게임 시작 시 점수 UI 갱신 False 상태로 초기화
		m_checkRepositionNow = false;
		// 게임 초기화 시 보상형 광고 팝업창이 비활성 상태 체크
		m_checkAdsPopupOpen = false;

		// 파괴전환된 젬의 포인트 합을 체크 - 시작 시 초기화 시킴
		m_stagePoint = 0;
		// 클릭한 아이템 버튼의 인덱스 초기화 - 보상형 광고에 사용함
		m_selectItemIndex = -1;

		// SetStageDataInfo has to run before CreateTargetSlotList, because that method reads
		// m_questData, which SetStageDataInfo assigns. m_stagePoint is zeroed first, so the tween
		// runs from the shown value down to 0.
		m_ScoreProgressBar.value = 0.0f;

		// 보상형 광고 열기 비활성
		m_uiShowAdsPopup.Initialize();
		ActiveShowAdsPopup(false);
		// 나무 젬 이동수 경고 비활성
		SetActionPointAlarm(false);
		// 섞기 텍스트 비활성화
		SetShuffleState(false);
		// GameDataManager - stageDataList 데이터 얻기
		SetStageDataInfo();
		// 현재 플레이 중인 스테이지 번호 갱신
		SetStageNumber();
		// 플레이 중인 스테이지에 따른 젬 이동 횟수 갱신
		SetActionCount();
		// 전환 된 젬에 따른 파괴 포인트 갱신
		SetStagePoint(false);
		// 인게임 아이템 슬롯 갱신
		SetConsumeItemSlotInfo();
		// 미션 목표 UI 생성
		CreateTargetSlotList();
		// 파괴 포인트 UI 텍스트 Tween 실행
		UpdateGoldTween();
	}

	private void InitializeText()
	{
		m_labelStageNo.text = string.Empty;
		m_labelMoveCount.text = string.Empty;
		m_labelStagePoint.text = string.Empty;
	}


	private void CheckNextMoveAreaPosition(int nStartIndex, int nTargetIndex)
	{
		CAreaMoveInfo startArea = CMapInfoManager.Get.GetAreaMoveInfo(nStartIndex);
		CAreaMoveInfo targetArea = CMapInfoManager.Get.GetAreaMoveInfo(nTargetIndex);
		// A zero offset (two areas with the same start) normalizes to a zero vector. Update then
		// sees a step of 0 against a distance of 0 and snaps at once.
		m_vMoveDir = targetArea.m_vStartPosition - startArea.m_vStartPosition;

		m_vStart = m_pEntityMain.transform.localPosition;
		// The target is taken before Normalize, so it is the full offset, while m_vMoveDir keeps
		// only the direction for stepping.
		m_vTarget = m_pEntityMain.transform.localPosition + m_vMoveDir;
		m_vMoveDir.Normalize();
	}

	private void InitStartAreaPos()
	{
		m_bAreaMovePlay = false;

		Vector3 initPos = Vector3.zero;

		List<CAreaMoveInfo> areaList = CMapInfoManager.Get.GetAreaMoveInfoList();

		// The loop adds area[k] − area[k+1] for k = 0..n−2, which collapses to area[0] −
		// area[n−1]. Starts of (0,0), (0,800), (0,1600) give (0,−1600), which puts the last area
		// in view.
		int nTmpCount = 0;
		foreach (var area in areaList)
		{
			nTmpCount++;

			if (nTmpCount == areaList.Count)
				break;

			initPos += area.m_vStartPosition - areaList[nTmpCount].m_vStartPosition;
		}
	
		m_pEntityMain.transform.localPosition = initPos;
	}

	public void StartAreaMove()
	{
		// One area means nothing to pan across, so only the camera flag is cleared.
		m_nMoveAreaIndex = CMapInfoManager.Get.GetAreaSize();

		if (CMapInfoManager.Get.GetAreaSize() > 1)
		{
			m_nMoveAreaIndex--;

			// With 3 areas the index becomes 2 and the first leg runs from area 2 toward area 1.
			InitStartAreaPos();
			CheckNextMoveAreaPosition(m_nMoveAreaIndex - 1, m_nMoveAreaIndex);

			CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eFirstStart;
		}
		else
		{
			m_nMoveAreaIndex = 0;
			CSceneInGame scene = CSceneManager.Get.CurrentScene as CSceneInGame;
			scene.IsCameraMoving = false;
		}
	}

	private void GetAllAreaObstacle()
	{
		m_nAreaMoveDestoryObstacleIndex = 0;
		m_fRemoveObstacleTick = 0.0f;
		m_dicAreaMoveDestroyObstacle.Clear();

		int nIndex = 0;

		// Scans every tile of a TileLength × TileLength grid in the current play block. Each tile
		// that has obstacles becomes one batch under the next free key.
		for (int i = 0; i < (CMapInfoManager.Get.TileLength * CMapInfoManager.Get.TileLength); i++)
		{
			List<CObstacleEntity> listObstacle = CMapInfoManager.Get.GetTileInObstacleList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock, i);

			if(CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor,
				E_EqualState.eGreatThanEqual, E_EntityObjectType.eNone))
			{
				if (listObstacle.Count > 0)
				{
					// The obstacles are copied into a new list, so the batch does not change when
					// the tile's own list changes later.
					List<CObstacleEntity> listCheckObstacleEntity = new List<CObstacleEntity>();

					foreach(var obstacle in listObstacle)
					{
						listCheckObstacleEntity.Add(obstacle);
					}

					m_dicAreaMoveDestroyObstacle[nIndex++] = listCheckObstacleEntity;
				}
			}
		}
	}

	public void InitNextAreaMove()
	{
		// A forward move only happens if an area exists beyond the current one. With 3 areas and
		// index 2 the call does nothing.
		if (CMapInfoManager.Get.GetAreaSize() > (m_nMoveAreaIndex + 1))
		{
			CMapInfoManager.Get.InitNextAreaMoving();

			// 파괴 이펙트 또는 파괴 몬스터의 이펙트가 종료 되어야 다음 보스의 지역 이동 시작
			GetAllAreaObstacle();

			// With no obstacles the delay phase is skipped and the leg starts on the next Update.
			if(m_dicAreaMoveDestroyObstacle.Count > 0)
			{
				CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eAreaMoveStartDelay;
			}
			else
			{
				CMapInfoManager.Get.GameAreaPlay = E_GameAreaPlay.eAreaMoveStart;
				m_nMoveAreaIndex++;
				CheckNextMoveAreaPosition(m_nMoveAreaIndex, m_nMoveAreaIndex - 1);
			}

			// The camera flag is raised here and lowered in eAreaMoveEnd.
			CSceneInGame scene = CSceneManager.Get.CurrentScene as CSceneInGame;
			scene.IsCameraMoving = true;
		}
	}

	public void InitNowPoint()
	{
		// Each slot's current and maximum points are reset to the quest's SuccessValue and
		// SuccessMaxValue.
		foreach (var slot in m_listTargetSlot)
		{
			// 감소 중인 점수를 퀘스트 성공 조건치로 초 기화
			slot.NowPointValue = CMapInfoManager.Get.m_pNowQuest.SuccessValue;
			slot.MaxPointValue = CMapInfoManager.Get.m_pNowQuest.SuccessMaxValue;
		}
	}

	// 목표 슬롯 UI 삭제
	private void ClearTargetSlotList()
	{
		// DestroyImmediate removes the old slots right away rather than at the end of the frame,
		// before new slots are added to the same table.
		foreach (var slot in m_listTargetSlot)
		{
			DestroyImmediate(slot.gameObject);
		}

		m_listTargetSlot.Clear();
	}

	// 보상형 광고 팝업창 UI On/Off
	public void ActiveShowAdsPopup(bool bCheck)
	{
		// The open flag and the popup's active state are always set together, so AdsPopupOpen
		// matches what is on screen.
		m_checkAdsPopupOpen = bCheck;
		NGUITools.SetActive(m_uiShowAdsPopup.gameObject, bCheck);
	}

	public override void SetVisible(bool visible)
	{
		base.SetVisible(visible);

		if (visible)
		{
			Initialize();
		}
	}

	// GameDataManager - stageDataList 데이터 얻기
	public void SetStageDataInfo()
	{
		m_questData = CMapInfoManager.Get.m_pNowQuest;
		m_stageData = CMapInfoManager.Get.CurrentStageData;
		// Sets ActionPoint from the stage's move count. SetActionCount sets the same value again
		// and also writes the label.
		CGameDataManager.Get.ActionPoint = CMapInfoManager.Get.CurrentStageData.m_nActCount;
	}

	// 파괴포인트 UI
	public void SetStagePoint(bool bLastAddScoreState)
	{
		// 파괴포인트를 0으로 초기화 시킨 후 초기화 된 m_nStagePoint 값으로 등록
		m_labelStagePoint.text = string.Empty;
		m_labelStagePoint.text = m_stagePoint.ToString();

		// The coin sound plays only for a positive total. The last-add case passes 0.2 instead of
		// 0.0 as the third argument.
		if (m_stagePoint > 0)
		{
			// 남은 보드 수만큼 Coin 상승 타격音 연출
			if (bLastAddScoreState)
				CSoundManager.Get.PlaySound(Vector3.zero, "CoinIncrease", 0.2f);
			else
				CSoundManager.Get.PlaySound(Vector3.zero, "CoinIncrease", 0.0f);
		}
	}

	// m_stagePoint 값 설정
	public void SetAddPointValue(int nAddPoint, bool bLastAddScoreState = false)
	{
		int nPrevPoint = m_stagePoint;

		// Only the label changes here. The counting animation runs only when UpdateGoldTween is
		// called.
		m_stagePoint += nAddPoint;

		SetStagePoint(bLastAddScoreState);
	}

	// 스타 진행 UI
	public bool SetStarProgressUpdate(int nTotalScore)
	{
		// m_nStarCount 별 초기화
		m_nStarCount = 0;
		bool isEnd = false;

		// 비율 값을 구함 - 타겟 값에 대한 점수의 비율 값
		// 타겟 점수를 달성했을 때 1 이상의 값을 초과하여 얻음   
		float value = CMapInfoManager.Get.GetStarProgressRate(nTotalScore, out m_nStarCount);

		// A rate of 1 or more means the target score has been reached, which the method reports by
		// returning true.
		if (value >= 1.0f)
		{
			isEnd = true;
		}

		// value 값에 프로그레스바 설정
		m_ScoreProgressBar.value = value;

		return isEnd;
	}

	public int GetStarCount(int nTotalScore)
	{
		return 0;
	}

	// 현재 플레이중인 스테이지 번호 설정
	public void SetStageNumber()
	{
		m_labelStageNo.text = CGameDataManager.Get.LastSelectStage.ToString();
	}

	// 현재 스테이지에 카운트 설정
	public void SetActionCount()
	{
		// GameDataManager.Get.ActionPoint에 스테이지별 행동 횟수를 가져옴
		CGameDataManager.Get.ActionPoint = CMapInfoManager.Get.CurrentStageData.m_nActCount;
		m_labelMoveCount.text = CGameDataManager.Get.ActionPoint.ToString();
	}

	/// <summary>
	/// nCount is added, so lowering the count takes a negative value: 3 with −1 gives 2. When
	/// bUseAlarm is false there is no clamping, no result flag and no alarm.
	/// </summary>
	public void SetDecreaseActionCount(int nCount, bool bUseAlarm = true)
	{
		// 행동력 감소
		CGameDataManager.Get.ActionPoint += nCount;
		m_labelMoveCount.text = CGameDataManager.Get.ActionPoint.ToString();

		if(bUseAlarm)
		{
			if (CGameDataManager.Get.ActionPoint <= 0)
			{
				// 잔여 액션 버튼을 0으로 고정
				CGameDataManager.Get.ActionPoint = 0;
				// A count that reaches zero is clamped to 0 and clears m_checkGameResult.
				m_checkGameResult = false;
			}

			// 잔여 액션 횟수가 <= 5 보다 작은 경우 나무 젬 레이어 경고 반짝임 표시
			if (CGameDataManager.Get.ActionPoint <= 5)
				SetActionPointAlarm(true);
		}
	}

	public void SetActionPointAlarm(bool bCheck)
	{
		if (bCheck)
		{
			// 슬롯 클릭 연출 처리
			m_tweenAlphaActionCount.enabled = bCheck;
			// A from-value above 1 makes the blink rest at full opacity for part of each cycle.
			// Turning the alarm off pins alpha at 1.
			m_tweenAlphaActionCount.from = 1.3f;
			m_tweenAlphaActionCount.to = 0.3f;
			m_tweenAlphaActionCount.PlayForward();
			m_tweenAlphaActionCount.ResetToBeginning();
		}
		else
		{
			m_tweenAlphaActionCount.enabled = bCheck;
			m_tweenAlphaActionCount.from = 1.0f;
			m_tweenAlphaActionCount.to = 1.0f;
		}
	}

	public void SetShuffleState(bool bCheck)
	{
		if(bCheck)
		{
			// Pops the shuffle label in from scale 0 to 1. OnEventFinishShuffle hides it again
			// when the tween ends.
			NGUITools.SetActive(m_tweenScaleShuffle.gameObject, bCheck);
			m_tweenScaleShuffle.enabled = bCheck;
			m_tweenScaleShuffle.from = new Vector3(0f, 0f, 0f);
			m_tweenScaleShuffle.to = new Vector3(1f, 1f, 1f);
			m_tweenScaleShuffle.PlayForward();
			m_tweenScaleShuffle.ResetToBeginning();
		}
		else
		{
			NGUITools.SetActive(m_tweenScaleShuffle.gameObject, bCheck);
			m_tweenScaleShuffle.enabled = bCheck;
		}
	}

	// 현재 클릭된 인덱스 값으로 제외하고 다른 슬롯의 인게임 아이템 깜빡임 TweenAlpha와 상호 작용 fun 종료
	public void StopConsumeItemTweenAlpha(int nIndex)
	{
		foreach (var slot in m_listConsumeItemSlot)
		{
			// Alarms go off on every slot except the one whose m_itemIndex matches, so the clicked
			// item keeps blinking.
			if (slot.m_itemIndex != nIndex)
			{
				slot.m_checkConsumeItemAlarm = false;
				slot.SetConsumeItemAlarmState(false);
			}
		}
	}

	// 모든 인게임 아이템 깜빡임 TweenAlpha와 상호 작용 fun 종료
	public void AllStopConsumeItem()
	{
		foreach (var slot in m_listConsumeItemSlot)
		{
			slot.m_checkConsumeItemAlarm = false;
			slot.SetConsumeItemAlarmState(false);
		}
	}

	// 인게임 아이템을 슬롯 이미지에 설정
	public void SetConsumeItemSlotInfo()
	{
		foreach(var slot in m_listConsumeItemSlot)
		{
			slot.SetConsumeItemSlot();
		}
	}

	public void SetConsumeItemCountInfo()
	{
		foreach (var slot in m_listConsumeItemSlot)
		{
			slot.SetConsumeItem();
		}
	}

	// 하트젬을 파괴 하는 조건을 가진다면 실행
	public void SetJewelScoreSuccessUICheck(int nScore, int nTotalScore)
	{
		// The score is capped at the total before it reaches the slots, so 120 with a total of 100
		// shows 100.
		if (nScore > nTotalScore)
			nScore = nTotalScore;

		foreach (var slot in m_listTargetSlot)
		{
			slot.SetTargetInfo(nScore);
		}
	}
	
	// 일반 젬을 파괴 하는 조건을 가진다면 실행
	public Vector3 SetJewelSuccessUICheck(E_EntityDestroyKind eEntityDestroyType, bool bNormalJewelGroup)
	{
		Vector3 vEndPosition = Vector3.zero;

		foreach (var slot in m_listTargetSlot)
		{
			if (eEntityDestroyType == slot.EntityDestroyInfo.Destroykind)
			{
				if (!bNormalJewelGroup)
				{
					slot.SetTargetInfo(slot.EntityDestroyInfo.SuccessCount);
				}

				// If several slots match, the last one's position is returned. If none match, the
				// result is Vector3.zero.
				vEndPosition = slot.GetSpriteTargetPosition;
			}
		}

		return vEndPosition;
	}

	public void SetDiaJewelArrideSuccessUICheck(Vector3 vStart, E_EntityObjectType eObjectType)
	{
		// The quest's success value goes up before the effect starts, so the effect carries the
		// new count.
		CMapInfoManager.Get.m_pNowQuest.SuccessValue++;
		vStart.z = 0;

		Vector3 vEnd = Vector3.zero;
		// Every slot overwrites vEnd, so the effect flies to the last slot's sprite. z is zeroed
		// on both ends so the flight stays in one plane.
		foreach (var slot in m_listTargetSlot)
		{
			vEnd = slot.GetSpriteTargetPosition;
			vEnd.z = 0;
		}

		CreateQuestSuccessEffect(2, eObjectType, CMapInfoManager.Get.m_pNowQuest.SuccessValue, vStart, vEnd, E_EntityDestroyKind.eNone);
	}

	public void SetArrideSuccessEffect(int nQuestKind, int nSuccessCount, E_EntityDestroyKind eEntityDestroyType)
	{
		switch (nQuestKind)
		{
			// Kind 0 updates only the slots whose destroy kind matches. Kinds 1 and 2 update every
			// slot with the same count.
			case 0:
				foreach (var slot in m_listTargetSlot)
				{
					if (eEntityDestroyType == slot.EntityDestroyInfo.Destroykind)
					{
						slot.SetTargetInfo(nSuccessCount);
					}
				}
				break;

			case 1:
				foreach (var slot in m_listTargetSlot)
				{
					slot.SetTargetInfo(nSuccessCount);
				}
				break;

			case 2:
				foreach (var slot in m_listTargetSlot)
				{
					slot.SetTargetInfo(nSuccessCount);
				}
				break;
		}
	}

	// 흭득한 오브젝트를 파괴 하는 조건을 가졌다면 실행
	public void SetObstacleRemoveSuccessUICheck(bool bReverse = false)
	{
		// 감소 모드가 아니라면 퀘스트 현재 값을 증가 시킴
		if (!bReverse)
		{
			// In reverse mode the success value stays the same and each slot's maximum goes up by
			// one instead.
			CMapInfoManager.Get.m_pNowQuest.SuccessValue++;
		}

		foreach (var slot in m_listTargetSlot)
		{
			// 감소 모드라면 목표치도 증가 시켜준다
			if (bReverse)
			{
				slot.MaxPointValue++;
			}

			slot.SetTargetInfo(CMapInfoManager.Get.m_pNowQuest.SuccessValue);
		}
	}

	// 타겟 슬롯의 카운팅 시 이펙트 효과 - 페이드 인 → 슬라이드 이동 → 페이드 아웃 순 진행
	public void SetStarObstacleSearchCheck(Vector3 vStart, E_EntityObjectType eObjectType)
	{
		CMapInfoManager.Get.m_pNowQuest.SuccessValue++;
		vStart.z = 0;

		Vector3 vEnd = Vector3.zero;
		foreach (var slot in m_listTargetSlot)
		{
			vEnd = slot.GetSpriteTargetPosition;
			vEnd.z = 0;
		}

		// Same flow as the diamond check, but it uses quest kind 1.
		CreateQuestSuccessEffect(1, eObjectType, CMapInfoManager.Get.m_pNowQuest.SuccessValue, vStart, vEnd, E_EntityDestroyKind.eNone);
	}

	public void SetShowAdsPopup(int nSlotIndex)
	{
		Debug.Log("nSlotIndex : " + nSlotIndex);

		// The slot index is kept until the reward coroutine uses it, or until cancel resets it to
		// −1.
		m_selectItemIndex = nSlotIndex;
		ActiveShowAdsPopup(true);
		m_uiShowAdsPopup.SetShowAdsPopupInfo(nSlotIndex);
	}

	// Admob 동영상 시청  후 Reward 성공 아이템 갯수 설정
	public void SetResultAdmobReward()
	{
		Debug.Log("SetResultAdmobReward()");
		StartCoroutine(StartResultAdmobReward());
	}

	private IEnumerator StartResultAdmobReward()
	{
		Debug.Log("1 - StartResultAdmobReward()");

		// Polls once per frame until the ad manager reports the reward ad closed, then resets that
		// flag so the next reward has to set it again.
		while (CAdmobManager.Get.isRewardADShowClose == false)
		{
			yield return null;
		}

		Debug.Log("2 - StartResultAdmobReward()");

		CAdmobManager.Get.isRewardADShowClose = false;

		ItemInfo pConsumeItemInfo = CGameDataManager.Get.PlayerInfo.GetConsumeItemInfoByIndex(m_selectItemIndex);
		if (pConsumeItemInfo != null)
		{
			// Each completed reward adds 3 of the selected item. An index with no item is only
			// logged, and the index is still reset afterward.
			pConsumeItemInfo.ItemCount += 3;
			SetConsumeItemCountInfo();
		}
		else
		{
			Debug.LogError("pConsumeItemInfo != null");
		}

		m_selectItemIndex = -1;

		ActiveShowAdsPopup(false);

		CGameDataManager.Get.SaveAccountData();

		// Connectivity is only re-checked when the flag is already true, so this block can only
		// switch it off.
		if (CGameDataManager.Get.NetworkConnect)
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
				CGameDataManager.Get.NetworkConnect = false;
			else
				CGameDataManager.Get.NetworkConnect = true;
		}


		yield return null;
	}

	public void CreateQuestSuccessEffect(int nQuestKind, E_EntityObjectType eObjectType, int nSuccessCount,
								Vector3 vStart, Vector3 vTarget, E_EntityDestroyKind eEntityDestroyType = E_EntityDestroyKind.eNone)
	{
		// The prefab is loaded from Resources on every call and placed under the main UI effect
		// container at local zero. It is then given this manager and the flight endpoints.
		string pEntityPath = "ProjectData/UI/UIEntity/Effect/UIQuestSuccessEffect";
		GameObject pEntityUI = Resources.Load(pEntityPath) as GameObject;
		GameObject pQuestSuccessEffect = AddInGameEntityUI(E_EntityKind.eMainUIEffect, pEntityUI, Vector3.zero);
		CQuestSuccessEffect effect = pQuestSuccessEffect.GetComponent<CQuestSuccessEffect>();
		effect.InitQuestSuccessEffect(this, nQuestKind, eObjectType, nSuccessCount, vStart, vTarget, eEntityDestroyType);
	}

	public void FaileAdmobReward()
	{
		Debug.Log("FaileAdmobReward()");

		ActiveShowAdsPopup(false);
	}

	public void FaileLoadAdmobReward()
	{
		Debug.Log("FaileLoadAdmobReward()");
		m_uiShowAdsPopup.ActiveAdsLoadFail(true);
	}

	public GameObject AddInGameEntityUI(E_EntityKind eEntityKind, GameObject pEntityUI, Vector3 vPosition)
	{
		GameObject pNewEntity = null;
		
		// Kinds not listed here give null, and no position is set for them.
		switch (eEntityKind)
		{
			case E_EntityKind.eJewel:
				pNewEntity = NGUITools.AddChild(m_pJewelEntityMng, pEntityUI);			
				break;

			case E_EntityKind.eObstacle:
				pNewEntity = NGUITools.AddChild(m_pObstacleEntityMng, pEntityUI);
				break;

			case E_EntityKind.eTile:
				pNewEntity = NGUITools.AddChild(m_pTileEntityMng, pEntityUI);
				break;

			case E_EntityKind.eProjectile:
				pNewEntity = NGUITools.AddChild(m_pProjectileEntityMng, pEntityUI);
				break;

			case E_EntityKind.eScoreUI:
				pNewEntity = NGUITools.AddChild(m_pScoreMng, pEntityUI);
				break;

			case E_EntityKind.eEffect:
				pNewEntity = NGUITools.AddChild(m_pEffectMng, pEntityUI);
				break;

			case E_EntityKind.eMainUIEffect:
				pNewEntity = NGUITools.AddChild(m_pMainEffectMng, pEntityUI);
				break;
		}

		if (pNewEntity != null)
		{
			pNewEntity.transform.localPosition = vPosition;
		}

		return pNewEntity;
	}

	// 퀘스트 목표 슬롯을 생성
	public void CreateTargetSlotList()
	{
		// GameDataManager에 있는 스테이지 데이터가 NULL이면 에러 메세지
		if (m_questData == null)
		{
			// Returning here also skips RemoveWaitingUI at the end of the method.
			Debug.LogError("m_questData == null");
			return;
		}

		// 이전 스테이지의 실행 시 남은 UI데이터 초기화
		ClearTargetSlotList();

		// 목표 슬롯 프리팹을 생성하여 UITable에 배치
		GameObject	_TargetSlotPrefab = CUIManager.Get.CreateSubUI("UITargetSlot");

		if (_TargetSlotPrefab == null)
		{
			Debug.LogError("_TargetSlotPrefab is null");
		}

		List<CUITargetSlot> list = new List<CUITargetSlot>();
		List<CEntityDestroyInfo> destroyInfoList = m_questData.EntityDestroyListInfo;

		// A quest with no destroy entries still gets one slot, built with null destroy info.
		if (destroyInfoList.Count == 0)
		{
			GameObject mainGameObject = NGUITools.AddChild(m_listTable.gameObject, _TargetSlotPrefab);
			CUITargetSlot comp = mainGameObject.GetComponent<CUITargetSlot>();
			comp.transform.localPosition = Vector3.zero;
			comp.transform.localRotation = Quaternion.identity;
			comp.transform.localScale = Vector3.one;
			comp.SetTargetSlotInfo(this, null, m_questData);

			m_listTargetSlot.Add(comp);
		}
		else
		{
			// 인게임 목표 UI 초기화 및 갱신 단계
			for (int i = 0; i < destroyInfoList.Count; i++)
			{
				GameObject mainGameObject = NGUITools.AddChild(m_listTable.gameObject, _TargetSlotPrefab);
				CUITargetSlot comp = mainGameObject.GetComponent<CUITargetSlot>();
				comp.transform.localPosition = Vector3.zero;
				comp.transform.localRotation = Quaternion.identity;
				comp.transform.localScale = Vector3.one;
				comp.SetTargetSlotInfo(this, destroyInfoList[i], m_questData);

				m_listTargetSlot.Add(comp);

				// m_listTable.repositionNow = true; 를 통해 추가 된 오브젝트들에 대한 위치를 다시 조정한다.
				m_listTable.repositionNow = true;
			}

			// Repositioning is requested after the slots are added, so the table and grid lay out
			// the new children.
			m_checkRepositionNow = true;
			// m_listTable.repositionNow = true; 를 통해 추가 된 오브젝트들에 대한 위치를 다시 조정한다.
			m_listTable.repositionNow = true;
			m_listTable.GetComponent<UIGrid>().enabled = true;
		}

		CUIManager.Get.RemoveWaitingUI();
	}

	// OnClick 버튼클릭 이벤트 처리
	public void OnClickClose()
	{
		Debug.Log("OnClickClose()");

		// A tap is ignored while more than one finger is on the screen.
		if (Input.touchCount > 1)
			return;

		SetVisible(false);
	}

	public void OnClickInGameOption()
	{
		Debug.Log("OnClickClose()");

		if (Input.touchCount > 1)
			return;

		Debug.Log("CMapInfoManager.Get.IsGamePlayAct : " + CMapInfoManager.Get.IsGamePlayAct);
		// The pause screen opens only while play is active and the scene reports its processing
		// complete.
		if (!CMapInfoManager.Get.IsGamePlayAct)
			return;

		Debug.Log("((CSceneInGame)CSceneManager.Get.CurrentScene).ProcessComplete : " + ((CSceneInGame)CSceneManager.Get.CurrentScene).ProcessComplete);
		if (!((CSceneInGame)CSceneManager.Get.CurrentScene).ProcessComplete)
			return;

		CStateManager.Get.InState(E_PositionState.ePause, E_PositionState.eNone, true);
	}

	// 보상형 광고 표시 버튼 클릭 이벤트
	public void OnClickAdsShow()
	{
		Debug.Log("OnClickClose()");
		CAdmobManager.Get.RewardShow();
	}

	// 보상형 광고 취소 버튼 클릭 이벤트
	public void OnClickAdsCancel()
	{
		Debug.Log("OnClickClose()");
		// Cancelling drops the selected slot so that a later reward cannot be credited to it.
		m_selectItemIndex = -1;
		ActiveShowAdsPopup(false);
	}

	// Tween 완료 시 EventListener에 등록된 fun 실행
	public void OnEventFinishShuffle()
	{
		SetShuffleState(false);
	}
}
