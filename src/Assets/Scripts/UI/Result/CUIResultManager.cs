/*
 * Result screen shown after a stage. It reports success or failure with a sound, shows earned
 * stars and result slots, records completion, and routes the player to the lobby, a replay or the
 * next stage. SetVisible(true) runs Initialize and then SetStageInfo. The replay and next-stage
 * buttons set m_eStageReplayType and CAdmobManager's interstitial flag, then call
 * SetResultAdmobReward. That method acts on the type: it may advance LastSelectStage, then saves
 * and loads the next scene behind a loading UI. Ads depend on stage number, network state and the
 * play counter CGameDataManager.StagePlayCount.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class CUIResultManager : CUIBase
{
	[SerializeField] private GameObject		[]m_objStarIcon =	null;

	[SerializeField] private UIButton			m_btnLobbyBack =	null;
	[SerializeField] private UIButton			m_btnRePlayGame =	null;
	[SerializeField] private UIButton			m_btnNextStage =	null;
	[SerializeField] private UIButton			m_btnNextStageAds =	null;

	[SerializeField] private UILabel			m_labelMissionSuccess =	null;
	[SerializeField] private UILabel			m_labelMissionFail =	null;
	[SerializeField] private UILabel			m_labelStageNo =	null;

	[SerializeField] private GameObject			[]m_objStar =	null;
	[SerializeField] private GameObject			m_objMissionManager =	null;
	[SerializeField] private GameObject			m_objStarManager =	null;

	[SerializeField] private GameObject			PlayBtnMng = null;
	[SerializeField] private GameObject			PlayItemBtnMng =null;
		  
	[SerializeField] private int				m_starGrade =		0;
	[SerializeField] private int				m_nowStage =		0;

	[SerializeField] private bool				m_checkARewardOpenManager =	false;
	[SerializeField] public bool				m_checkInterstitialReward =	false;
	[SerializeField] public bool				m_checkResultAdsState =		false;

	[SerializeField] private List<CUIResultStageSlot>		m_listResultStageSlot =		null;

	/// <summary>
	/// Pending action chosen by a result button. While it is eNone, SetResultAdmobReward only logs
	/// and does not change scene.
	/// </summary>
	private E_StageReplayType					m_eStageReplayType =	E_StageReplayType.eNone;

	public bool InterstitialReward
	{
		get { return m_checkInterstitialReward; }
		set { m_checkInterstitialReward = value; }
	}

	void Awake()
	{

	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void Initialize()
	{
		Debug.Log("Initialize()");

		InitializeText();

		m_eStageReplayType =		E_StageReplayType.eNone;

		m_starGrade				= 3;
		m_checkResultAdsState =		false;

		m_nowStage				= CGameDataManager.Get.LastSelectStage;

		// Online players on stage 10 or later whose tutorial next-stage check is false get
		// PlayBtnMng; every other case gets PlayItemBtnMng.
		if(CGameDataManager.Get.NetworkConnect)
		{
			if(CGameDataManager.Get.LastSelectStage >= 10 && CTutorialManager.Get.CheckTutorialNextStage() ==false)
			{
				ActiveBtnManager(true);
			}
			else
			{
				ActiveBtnManager(false);
			}
		}
		else
		{
			ActiveBtnManager(false);
		}

		for(int i=0; i < m_objStar.Length; i++)
		{
			NGUITools.SetActive(m_objStar[i], false);
		}

		// Only the last stage file hides both next-stage buttons.
		if(CGameDataManager.Get.LastSelectStage ==	CMapInfoManager.Get.StageFileCount)
		{
			NGUITools.SetActive(m_btnNextStage.gameObject,		false);
			NGUITools.SetActive(m_btnNextStageAds.gameObject,	false);
		}

		SetMissionResultState(CGameDataManager.Get.GameResult);
	}

	private void InitializeText()
	{
		m_labelMissionSuccess.text =	CDataScriptManager.Get.GetText(1002);
		m_labelMissionFail.text =		CDataScriptManager.Get.GetText(1003);
		m_labelStageNo.text =			string.Empty;
	}

	public void ActiveBtnManager(bool bCheck)
	{
		// Both groups are hidden first, so exactly one is visible afterwards.
		NGUITools.SetActive(PlayBtnMng,		false);
		NGUITools.SetActive(PlayItemBtnMng, false);

		if(bCheck)
		{
			NGUITools.SetActive(PlayBtnMng, true);
		}
		else
		{
			NGUITools.SetActive(PlayItemBtnMng, true);
		}
	}

	public override void SetVisible(bool visible)
	{  
		base.SetVisible(visible);

		// Initialize resets labels, buttons and stars before SetStageInfo fills them for the
		// current stage.
		if(visible)
		{
			Initialize();

			SetStageInfo();
		}
	}
		
	public bool CheckInterstitialADState()
	{
		bool	bCheck =	false;

		// Ads are chosen by the stage's last digit. Stage 27 leaves remainder 7 and returns true;
		// stage 25 leaves 5 and returns false.
		int		nRemainder =	CGameDataManager.Get.LastSelectStage % 10;

		if(nRemainder ==2 || nRemainder ==4 || nRemainder ==7 || nRemainder ==9)
		{
			bCheck = true;
		}

		return		bCheck;
	}

	public void SetStageInfo()
	{
		// Slots and stars are filled only on success; the stage number and completion state are
		// set either way.
		if(CGameDataManager.Get.GameResult)
		{
			SetStageSlotInfo();

			SetStarGradeState();
		}

		SetStageNo();

		SetStageResult();
	}

	public void SetStageSlotInfo()
	{
		foreach(CUIResultStageSlot stageSlot in m_listResultStageSlot)
		{
			stageSlot.SetResultStageSlot();
		}
	}

	public void SetStarGradeState()
	{
		for(int i=0; i < m_objStar.Length; i++) 
		{
			NGUITools.SetActive(m_objStar[i], false);
		}

		StageInfo		stageInfo =	CGameDataManager.Get.PlayerInfo.FindStage(CGameDataManager.Get.LastSelectStage);

		if(stageInfo !=null)
		{
			// StageGrid is used as the number of stars to light. A value of 2 lights m_objStar[0]
			// and m_objStar[1].
			for(int i=0; i < stageInfo.StageGrid; i++)
			{
				NGUITools.SetActive(m_objStar[i], true);
			}
		}
		else
		{
			Debug.LogError("stageInfo == null");
		}
	}

	public void SetStageNo()
	{
		m_labelStageNo.text =	string.Empty;
		// Text 2001 is a format string that receives the stage number as {0}.
		m_labelStageNo.text =	string.Format(CDataScriptManager.Get.GetText(2001), CGameDataManager.Get.LastSelectStage);
	}

	public void SetMissionResultState(bool bCheck)
	{
		NGUITools.SetActive(m_objMissionManager,	bCheck);
		NGUITools.SetActive(m_objStarManager,		bCheck);

		if(bCheck)
		{
			CSoundManager.Get.PlaySound(Vector3.zero, "MissionSuccess", 0.0f);

			NGUITools.SetActive(m_labelMissionSuccess.gameObject,	true);
			NGUITools.SetActive(m_labelMissionFail.gameObject,		false);
		}
		else
		{
			CSoundManager.Get.PlaySound(Vector3.zero, "MissionFail", 0.0f);

			NGUITools.SetActive(m_labelMissionSuccess.gameObject,	false);
			NGUITools.SetActive(m_labelMissionFail.gameObject,		true);
		}
	}

	public void SetStageResult()
	{
		StageInfo		stageInfo =	CGameDataManager.Get.PlayerInfo.FindStage(CGameDataManager.Get.LastSelectStage);

		if(stageInfo !=null)
		{
			// OR-ing keeps a cleared stage completed, so a later failure leaves true in place.
			stageInfo.CompletionState |=	CGameDataManager.Get.GameResult;
		}
		else
		{
			Debug.LogError("stageInfo == null");
		}
	}

	public void SetTreasureRewardItem()
	{
		// The flag is never reset in this class, so the reward popup state is entered at most once
		// per instance.
		if(!m_checkARewardOpenManager)
		{
			m_checkARewardOpenManager =		true;

			CStateManager.Get.InState(E_PositionState.eRewardRandomItemPopup);
		}
	}

	public void SetInterstitialShow(E_StageReplayType eStageReplayType)
	{
		Debug.Log("SetInterstitialShow()");

		// Only stages before the last one trigger this path. From stage 21 up with a qualifying
		// last digit, online shows an interstitial and records it in m_checkResultAdsState;
		// offline the reward path runs at once.
		if(CGameDataManager.Get.LastSelectStage < CMapInfoManager.Get.StageFileCount)
		{
			m_eStageReplayType				=	eStageReplayType;

			if(CGameDataManager.Get.LastSelectStage >= 21 && CheckInterstitialADState())
			{
					if(CGameDataManager.Get.NetworkConnect)
					{
						m_checkResultAdsState =	true;
						CAdmobManager.Get.InterstitialShow();
					}
					else
					{
						SetResultAdmobReward();
					}
			}
		}
	}

	public void SetResultAdmobReward()
	{
		Debug.Log("SetResultAdmobReward()");

		// The cached connection flag is refreshed only while it is true. A device that went
		// offline flips it to false, and a false flag is never set back to true here.
		if(CGameDataManager.Get.NetworkConnect)
		{
			if(Application.internetReachability ==NetworkReachability.NotReachable)
			{
				CGameDataManager.Get.NetworkConnect =	false;
			}
			else
			{
				CGameDataManager.Get.NetworkConnect =	true;
			}
		}

		if(m_eStageReplayType ==E_StageReplayType.eNone)
		{
			Debug.Log("m_eStageReplayType : " + m_eStageReplayType);
		}
		else
		{
			// Replay keeps LastSelectStage, while both next-stage types add one, so stage 12
			// becomes 13. The reward variant also sets InGameRewardItem if still online.
			switch(m_eStageReplayType)
			{
			case E_StageReplayType.eStageReplay:
				break;
			case E_StageReplayType.eNextStagePlay:
				CGameDataManager.Get.LastSelectStage ++;
				break;
			case E_StageReplayType.eNextStagePlayRewardItem:
				CGameDataManager.Get.LastSelectStage ++;
				if(CGameDataManager.Get.NetworkConnect)
				{
					CGameDataManager.Get.InGameRewardItem =	true;
				}
				break;
			}

			// The type is cleared before the scene change, so a repeated call only logs.
			m_eStageReplayType = E_StageReplayType.eNone;

			CGameDataManager.Get.SaveAccountData();

			CAdmobManager.Get.TopBannerHide();

			// The loading UI is created before this result UI is removed and the next scene is
			// requested.
			CUIManager.Get.GenerateUIUnit("UILoading");
			CUIManager.Get.RemoveUI("UIResultManager");

			CUIManager.Get.SetNextScene();
		}
	}

	public void FaileAdmobReward()
	{
		Debug.Log("FaileAdmobReward()");

		// The failure path advances the stage like the reward path but clears InGameRewardItem. It
		// also stores LastPlayStage and saves, without changing scene.
		InterstitialReward			=	false;

		if(m_eStageReplayType ==E_StageReplayType.eNone)
		{
		}
		else
		{
			switch(m_eStageReplayType)
			{
			case E_StageReplayType.eStageReplay:
				break;
			case E_StageReplayType.eNextStagePlay:
				CGameDataManager.Get.LastSelectStage ++;
				break;
			case E_StageReplayType.eNextStagePlayRewardItem:
				CGameDataManager.Get.LastSelectStage ++;
				CGameDataManager.Get.InGameRewardItem =	false;
				break;
			}
		}

		m_eStageReplayType	=	E_StageReplayType.eNone;

		CGameDataManager.Get.PlayerInfo.LastPlayStage =		CGameDataManager.Get.LastSelectStage;
		CGameDataManager.Get.SaveAccountData();
	}

	public bool CheckStageCompleteState()
	{
		bool	bCheck =	false;

		Debug.Log("CGameDataManager.LastSelectStage : " +CGameDataManager.Get.LastSelectStage);

		StageInfo		stageInfo =	CGameDataManager.Get.PlayerInfo.FindStage(CGameDataManager.Get.LastSelectStage);

		if(stageInfo !=null)
		{
			// A missing stage returns false, which blocks both next-stage buttons.
			bCheck =	stageInfo.CompletionState;
			Debug.Log("bCheck : " +bCheck);
		}
		else
		{
			Debug.LogError("stageInfo == null");
		}

		return		bCheck;
	}

	public void OnClickLobbyBack()
	{
		Debug.Log("OnClickLobbyBack()");

		if (Input.touchCount > 1)
			return;
		
		CAdmobManager.Get.TopBannerHide();
		CStateManager.Get.RemoveInGameBeforeState(E_PositionState.eNone);
		CSceneManager.Get.LoadScene(E_SceneType.eLobby, 101002);
	}

	public void OnClickRePlay()
	{
		Debug.Log("OnClickRePlay()");
		if (Input.touchCount > 1)
			return;


		// Replay uses <=, so the final stage can be replayed, while the next-stage buttons use <.
		if(CGameDataManager.Get.LastSelectStage <= CMapInfoManager.Get.StageFileCount)
		{
			m_eStageReplayType			=	E_StageReplayType.eStageReplay;
			Debug.Log("m_eStageReplayType : " + m_eStageReplayType);

			// Every second counted play requests an interstitial when online. A count of 1 becomes
			// 2, is reset to 0 and sets the flag; otherwise the flag is cleared.
			CGameDataManager.Get.StagePlayCount ++;

			if(CGameDataManager.Get.StagePlayCount >= 2)
			{
				CGameDataManager.Get.StagePlayCount = 0;

				if(CGameDataManager.Get.NetworkConnect)
				{
					CAdmobManager.Get.m_checkShowInterstitialADState =	true;
				}
				else
				{
					CAdmobManager.Get.m_checkShowInterstitialADState =	false;
				}
			}
			else
			{
				CAdmobManager.Get.m_checkShowInterstitialADState	=	false;
			}

			SetResultAdmobReward();
		}
	}

	public void OnClickNextStage()
	{
		Debug.Log("OnClickNextStage()");
		if (Input.touchCount > 1)
			return;


		if(CGameDataManager.Get.LastSelectStage < CMapInfoManager.Get.StageFileCount && CheckStageCompleteState())
		{
			m_eStageReplayType 			=	E_StageReplayType.eNextStagePlay;
			Debug.Log("m_eStageReplayType : " + m_eStageReplayType);

			// If an interstitial was already shown on this result screen, the counter is left
			// unchanged and no further ad is requested.
			if(m_checkResultAdsState)
			{
				CAdmobManager.Get.m_checkShowInterstitialADState =	false;					
			}
			else
			{
				CGameDataManager.Get.StagePlayCount ++;

				if(CGameDataManager.Get.StagePlayCount >= 2)
				{
					CGameDataManager.Get.StagePlayCount = 0;

					if(CGameDataManager.Get.NetworkConnect)
					{
						CAdmobManager.Get.m_checkShowInterstitialADState =	true;
					}
					else
					{
						CAdmobManager.Get.m_checkShowInterstitialADState =	false;
					}
				}
				else
				{
					CAdmobManager.Get.m_checkShowInterstitialADState	=	false;
				}
			}





			SetResultAdmobReward();
		}
	}

	public void OnClickNextStageAds()
	{
		Debug.Log("OnClickNextStageAds()");
		if (Input.touchCount > 1)
			return;

		Debug.Log("CGameDataManager.Get.PlayerInfo.GameStageInfo.Count : " +CGameDataManager.Get.PlayerInfo.GameStageInfo.Count);
		if(CGameDataManager.Get.LastSelectStage < CMapInfoManager.Get.StageFileCount && CheckStageCompleteState())
		{
			m_eStageReplayType			=	E_StageReplayType.eNextStagePlayRewardItem;
			Debug.Log("m_eStageReplayType : " + m_eStageReplayType);

			// The ad-backed next-stage button requests an interstitial whenever online, without
			// touching StagePlayCount.
			if(CGameDataManager.Get.NetworkConnect)
			{
				CAdmobManager.Get.m_checkShowInterstitialADState =	true;					
			}
			else
			{
				CAdmobManager.Get.m_checkShowInterstitialADState =	false;
			}

			SetResultAdmobReward();
		}
	}

	public void OnFinishTweenScale()
	{
		Debug.Log("OnFinishTweenScale()");
		// With eNone, an interstitial may still show, but the offline branch of
		// SetResultAdmobReward only logs.
		SetInterstitialShow(E_StageReplayType.eNone);
	}

	public void OnFinishStar()
	{
		// The star sound plays only on stages whose last digit does not trigger an interstitial.
		if(CheckInterstitialADState() == false)
		{
			Debug.Log("OnFinishStar()");
			CSoundManager.Get.PlaySound(Vector3.zero, "GetStar", 0.0f);
		}
	}
}
