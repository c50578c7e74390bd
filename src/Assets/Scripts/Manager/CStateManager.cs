/*
 * Tracks which screen or popup the player is on as a history stack of E_PositionState values, and
 * shows or hides the matching UI units through CUIManager as states are entered and left. InState
 * pushes a state, refusing a repeat of the current one, and makes its UI visible. OutState pops
 * the top, hides that state's UI, then calls InState without pushing so the state now on top is
 * shown again. ChangeState and RemoveInGameBeforeState rewrite the history directly. Update turns
 * Escape presses into InState or OutState calls depending on the scene type and the current state,
 * and m_pPositionState holds the current, previous and full history they all share.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Data;

using constants;




public class CStateManager : MonoBehaviour
{
    public static class ObjectName
    {
        public const string Owner = "StateManager";
    }

    /// <summary>
    /// Resolves through CProjectManager.Get on every access rather than caching, so it returns
    /// whatever instance that manager holds at the time.
    /// </summary>
    public static CStateManager Get
    {
        get
        {
            return CProjectManager.Get.StateManager;
        }
    }

    /// <summary>
    /// Shared by every method here: m_eNowState is the top of the history, m_eOldState the entry
    /// below it, and m_lstAllState the whole stack, oldest first.
    /// </summary>
    public CSceneState m_pPositionState = new CSceneState();

    private void OnApplicationQuit()
    {

    } //------------------------------------------------------

    private void Start()
    {


    } //------------------------------------------------------

    public void Initialize()
    {

    } //------------------------------------------------------

    /// <summary>
    /// Resets the history without touching any UI, so whatever is on screen stays visible.
    /// </summary>
    public void RemoveAllState()
    {
        m_pPositionState.m_eOldState = E_PositionState.eNone;
        m_pPositionState.m_eNowState = E_PositionState.eNone;
        m_pPositionState.m_lstAllState.Clear();
    }
    
    /// <summary>
    /// Keeps the history up to and including the first eLobby, then appends eInGameState unless it
    /// is eNone; anything above the lobby is dropped. Example: [eLogo, eLobby, eStageStartPopup,
    /// eInGame] with eInGame becomes [eLogo, eLobby, eInGame]. If no eLobby is present, every entry
    /// is copied and eInGameState is not appended.
    /// </summary>
    public void RemoveInGameBeforeState(E_PositionState eInGameState)
    {
        Debug.Log("RemoveInGameBeforeState()::eInGameState = " + eInGameState);
        List<E_PositionState> lstCheckAllState = new List<E_PositionState>();

        foreach (E_PositionState eState in m_pPositionState.m_lstAllState)
        {
            Debug.Log("eState = " + eState);
            if (eState == E_PositionState.eLobby)
            {
                lstCheckAllState.Add(eState);

                if (eInGameState != E_PositionState.eNone)
                {
                    lstCheckAllState.Add(eInGameState);
                }

                break;
            }
            else
            {
                lstCheckAllState.Add(eState);
            }
        }

        // Current and previous are forced to fit the trimmed list only for eInGame and eNone; for
        // any other argument they keep their earlier values.
        if (eInGameState == E_PositionState.eInGame)
        {
            m_pPositionState.m_eOldState = E_PositionState.eLobby;
            m_pPositionState.m_eNowState = eInGameState;
        }
        else if (eInGameState == E_PositionState.eNone)
        {
            m_pPositionState.m_eOldState = E_PositionState.eLogo;
            m_pPositionState.m_eNowState = E_PositionState.eLobby;
        }

        m_pPositionState.m_lstAllState.Clear();
        m_pPositionState.m_lstAllState = lstCheckAllState;
    }

    /// <summary>
    /// Linear search of the history; ChangeState uses it to refuse a target that popping could
    /// never reach.
    /// </summary>
    private bool IsCheckState(E_PositionState eCheckState)
    {
        bool bCheckRemoveState = false;

        foreach (E_PositionState eState in m_pPositionState.m_lstAllState)
        {
            if (eState == eCheckState)
            {
                return true;
            }
        }

        return bCheckRemoveState;
    }

    /// <summary>
    /// Pushes eNewState and shifts current into previous. Returns false without changing anything
    /// when eNewState is already current, so the same state never sits twice in a row at the top,
    /// though it can recur further down.
    /// </summary>
    private bool IsInstate(E_PositionState eNewState)
    {
        E_PositionState eLastState = m_pPositionState.m_eNowState;

        if (eLastState == eNewState)
        {
            Debug.LogError("Alread State : eNewState = " + eNewState);
            Debug.LogError("Alread State : eLastState = " + eLastState);
            return false;
        }

        m_pPositionState.m_eOldState = m_pPositionState.m_eNowState;
        m_pPositionState.m_eNowState = eNewState;
        m_pPositionState.m_lstAllState.Add(eNewState);

        return true;
    } //------------------------------------------------------

    /// <summary>
    /// Pops the top entry and makes the one below it current. Example: [eLogo, eLobby, eOption]
    /// gives current eLobby, previous eLogo, list [eLogo, eLobby]. With two entries, previous
    /// becomes eNone; with one, both become eNone. An empty history only logs and returns false.
    /// </summary>
    private bool IsOldState()
    {
        if (m_pPositionState.m_lstAllState.Count == 0)
        {
            Debug.LogError("Old Scene is Not : m_pSceneState.m_lstAllState.Count = 0");
            return false;
        }

        Debug.Log("IsOldState()::m_pSceneState.m_lstAllState.Count = " + m_pPositionState.m_lstAllState.Count);

        if (m_pPositionState.m_lstAllState.Count > 2)
        {
            // Current and previous are read before the RemoveAt below, so the indexes are offset
            // by one from the top.
            m_pPositionState.m_eNowState = m_pPositionState.m_lstAllState[m_pPositionState.m_lstAllState.Count - 2];
            m_pPositionState.m_eOldState = m_pPositionState.m_lstAllState[m_pPositionState.m_lstAllState.Count - 3];
        }
        else if (m_pPositionState.m_lstAllState.Count == 2)
        {
            m_pPositionState.m_eNowState = m_pPositionState.m_lstAllState[m_pPositionState.m_lstAllState.Count - 2];
            m_pPositionState.m_eOldState = E_PositionState.eNone;
        }
        else
        {
            m_pPositionState.m_eNowState = E_PositionState.eNone;
            m_pPositionState.m_eOldState = E_PositionState.eNone;
        }

        int nLastIndex = m_pPositionState.m_lstAllState.Count - 1;
        m_pPositionState.m_lstAllState.RemoveAt(nLastIndex);

        return true;
    } //------------------------------------------------------
    /// <summary>
    /// eRemoveState names a state to replace rather than stack on: when it is current it is popped
    /// first, so eNewState takes its place. With the default eNone this branch also runs whenever
    /// nothing is current. bAddState false skips the push and the in-game trim and only re-shows
    /// eNewState's UI, which is how OutState restores the screen underneath.
    /// </summary>
    public void InState(E_PositionState eNewState, E_PositionState eRemoveState = E_PositionState.eNone, bool bAddState = true)
    {
        if (m_pPositionState.m_eNowState == eRemoveState)
        {
            // Only these two popups are hidden here; any other replaced state is popped from the
            // history with its UI left as it is.
            switch (eRemoveState)
            {
                case E_PositionState.eRewardRandomItemPopup:

                    //------------------------------------------------------------------------------------------------------- 
                    if (CUIManager.Get.ExistUIUnit("UIRewardRandomItemPopup"))
                    {
                        CUIBase pRewardRandomItemPopupUI = CUIManager.Get.GenerateUIUnit("UIRewardRandomItemPopup");

                        if (pRewardRandomItemPopupUI != null)
                        {
                            pRewardRandomItemPopupUI.SetVisible(false);
                        }
                        else
                        {
                            Debug.LogError("pRewardRandomItemPopupUI == null");
                        }
                    }

                    break;

                case E_PositionState.eMissionFailPopup:

                    //------------------------------------------------------------------------------------------------------- 
                    if (CUIManager.Get.ExistUIUnit("UIMissionFailPopup"))
                    {
                        CUIBase pMissionFailPopupUI = CUIManager.Get.GenerateUIUnit("UIMissionFailPopup");

                        if (pMissionFailPopupUI != null)
                        {
                            pMissionFailPopupUI.SetVisible(false);
                        }
                        else
                        {
                            Debug.LogError("pMissionFailPopupUI == null");
                        }
                    }

                    break;
            }

            IsOldState();
        }


        // Returning here when the push is refused also skips the UI switch below, so asking for
        // the current state again shows nothing new.
        if (bAddState == true)
        {
            if (IsInstate(eNewState) == false)
            {
                Debug.Log("Instate()::bAddState = " + bAddState);
                return;
            }
        }

        // Runs after IsInstate has already pushed eInGame, so the trim keeps that entry above the
        // lobby and drops the pre-game popups.
        if ((eNewState == E_PositionState.eInGame) && bAddState == true)
        {
            RemoveInGameBeforeState(eNewState);
        }

        Debug.Log("Instate()::eNewState = " + eNewState);
        switch (eNewState)
        {
            case E_PositionState.eMessageBox:

                break;

            case E_PositionState.eLogo:

                break;

            case E_PositionState.eLobby:
                //------------------------------------------------------------------------------------------------------- 
                Debug.LogWarning("eLobby------------------------------------------------------------------------------------------------");
                break;

            case E_PositionState.eAdvertiseRewardPopup:
                //------------------------------------------------------------------------------------------------------- 

                if (CUIManager.Get.ExistUIUnit("UIAdvertisingRewardPopup") == false)
                {
                    CUIBase pAdvertisingRewardPopupUI = CUIManager.Get.GenerateUIUnit("UIAdvertisingRewardPopup");

                    if (pAdvertisingRewardPopupUI != null)
                    {
                        pAdvertisingRewardPopupUI.SetVisible(true);
                    }
                    else
                    {
                        Debug.LogError("pAdvertisingRewardPopupUI == null");
                    }
                }
                else
                {

                    Debug.Log("CUISetKeyName.UIAdvertisingRewardPopup");
                    CUIManager.Get.SetVisible("UIAdvertisingRewardPopup", true);
                }
                break;

            case E_PositionState.eOption:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIOptionManager") == false)
                {
                    CUIBase pOptionManagerUI = CUIManager.Get.GenerateUIUnit("UIOptionManager");

                    if (pOptionManagerUI != null)
                    {
                        pOptionManagerUI.SetVisible(true);
                    }
                    else
                    {
                        Debug.LogError("pOptionManagerUI == null");
                    }
                }
                else
                {
                    CUIManager.Get.SetVisible("UIOptionManager", true);
                }

                break;


            case E_PositionState.eStageStartPopup:

                CUIManager.Get.SetVisible("UIStageStartPopup", true);

                break;


            case E_PositionState.eRewardRandomItemPopup:

                CUIManager.Get.SetVisible("UIRewardRandomItemPopup", true);

                break;

            case E_PositionState.eResultManager:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIResultManager"))
                {
                    if (CUIManager.Get.GenerateUIUnit("UIResultManager").Visible == false)
                    {
                        CUIManager.Get.SetVisible("UIResultManager", true);
                    }
                }
                else
                {
                    CUIManager.Get.SetVisible("UIResultManager", true);
                }

                break;

            case E_PositionState.ePause:
                //------------------------------------------------------------------------------------------------------- 
                CUIManager.Get.SetVisible("UIPauseManager", true);
                break;

            case E_PositionState.eInGame:

                break;

            case E_PositionState.eMissionFailPopup:

                CUIManager.Get.SetVisible("UIMissionFailPopup", true);

                break;

            case E_PositionState.eGameEndManager:
                //------------------------------------------------------------------------------------------------------- 
                CUIManager.Get.SetVisible("UIGameEndManager", true);
                
                break;

            case E_PositionState.eRandomBoxPopup:
                //------------------------------------------------------------------------------------------------------- 

                CUIManager.Get.SetVisible("UIRandomBoxPopup", true);
                break;

            case E_PositionState.eTutorialPopup:
                //------------------------------------------------------------------------------------------------------- 

                CUIManager.Get.SetVisible("UITutorialPopup", true);
                break;

            case E_PositionState.eEmailPopup:
                //------------------------------------------------------------------------------------------------------- 

                CUIManager.Get.SetVisible("UIEmailPopup", true);
                break;
        }
    }

    /// <summary>
    /// eOutState eNone pops the history first; any other value leaves the history as it is, so only
    /// the current state's UI is hidden and then shown again by the final InState.
    /// </summary>
    public void OutState(E_PositionState eOutState = E_PositionState.eNone)
    {
        // Captured before the pop so the switch below hides the state that is being left, not the
        // one revealed underneath.
        E_PositionState eRemoveState = m_pPositionState.m_eNowState;

        if (eOutState == E_PositionState.eNone)
        {
            if (IsOldState() == false)
            {
                return;
            }
        }

        Debug.Log("OutState()::eRemoveState = " + eRemoveState);
        switch (eRemoveState)
        {
            case E_PositionState.eMessageBox:
                //------------------------------------------------------------------------------------------------------- 
                CUIManager.Get.RemoveUI("UISystemMessage");
                // Returns instead of breaking, so closing the system message skips the final
                // InState and the screen underneath is not re-shown.
                return;

            case E_PositionState.eLogo:
                //------------------------------------------------------------------------------------------------------- 
                CUIManager.Get.RemoveUI("UILogo");
                break;

            case E_PositionState.eLobby:
                //------------------------------------------------------------------------------------------------------- 
                break;

            case E_PositionState.eAdvertiseRewardPopup:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIAdvertisingRewardPopup"))
                {
                    CUIBase pAdvertisingRewardPopupUI = CUIManager.Get.GenerateUIUnit("UIAdvertisingRewardPopup");

                    if (pAdvertisingRewardPopupUI != null)
                    {
                        pAdvertisingRewardPopupUI.SetVisible(false);
                    }
                    else
                    {
                        Debug.LogError("pAdvertisingRewardPopupUI == null");
                    }
                }

                break;

            case E_PositionState.eReceiptItemPopup:
                //------------------------------------------------------------------------------------------------------- 
                if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eInGame)
                {
                    if (CUIManager.Get.ExistUIUnit("UIInGameManager"))
                    {
                        CUIInGameManager pInGameManagerUI = CUIManager.Get.GetUIUnit("UIInGameManager") as CUIInGameManager;

                        if (pInGameManagerUI != null)
                        {
                            pInGameManagerUI.SetConsumeItemSlotInfo();
                        }
                        else
                        {
                            Debug.LogError("pInGameManagerUI == null");
                        }
                    }
                }
                break;

            case E_PositionState.eOption:
                //------------------------------------------------------------------------------------------------------- 
                CUIBase pOptionManagerUI = CUIManager.Get.GenerateUIUnit("UIOptionManager");

                if (pOptionManagerUI != null)
                {
                    pOptionManagerUI.SetVisible(false);
                }
                else
                {
                    Debug.LogError("pOptionManagerUI == null");
                }
                break;

            case E_PositionState.eStageStartPopup:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIStageStartPopup"))
                {
                    CUIBase pStageStartPopupUI = CUIManager.Get.GenerateUIUnit("UIStageStartPopup");

                    if (pStageStartPopupUI != null)
                    {
                        pStageStartPopupUI.SetVisible(false);
                    }
                    else
                    {
                        Debug.LogError("pOptionManagerUI == null");
                    }
                }
                break;

            case E_PositionState.eRewardRandomItemPopup:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIRewardRandomItemPopup"))
                {
                    CUIBase pRewardRandomItemPopupUI = CUIManager.Get.GenerateUIUnit("UIRewardRandomItemPopup");

                    if (pRewardRandomItemPopupUI != null)
                    {
                        pRewardRandomItemPopupUI.SetVisible(false);
                    }
                    else
                    {
                        Debug.LogError("pRewardRandomItemPopupUI == null");
                    }
                }
                break;

            case E_PositionState.ePause:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIPauseManager"))
                {
                    CUIBase pPauseManagerUI = CUIManager.Get.GenerateUIUnit("UIPauseManager");

                    if (pPauseManagerUI != null)
                    {
                        pPauseManagerUI.SetVisible(false);
                    }
                    else
                    {
                        Debug.LogError("pPauseManagerUI == null");
                    }
                }

                break;

            case E_PositionState.eInGame:
                //------------------------------------------------------------------------------------------------------- 
                break;

            case E_PositionState.eMissionFailPopup:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIMissionFailPopup"))
                {
                    CUIMissionFailPopup pMissionFailPopupUI = CUIManager.Get.GetUIUnit("UIMissionFailPopup") as CUIMissionFailPopup;

                    if (pMissionFailPopupUI != null)
                    {
                        pMissionFailPopupUI.SetVisible(false);
                    }
                    else
                    {
                        Debug.LogError("pMissionFailPopupUI == null");
                    }
                }

                // The continue flag is consumed once here, so a later close of this popup does not
                // repeat the action-count call.
                if(CGameDataManager.Get.InGameContinueState == true)
                {
                    CGameDataManager.Get.InGameContinueState = false;

                    if (CUIManager.Get.ExistUIUnit("UIInGameManager"))
                    {
                        CUIInGameManager pInGameManagerUI = CUIManager.Get.GetUIUnit("UIInGameManager") as CUIInGameManager;
                    
                        if (pInGameManagerUI != null)
                        {
                            pInGameManagerUI.SetDecreaseActionCount(E_DecreaseActionCountType.NewProcess, true);
                        }
                        else
                        {
                            Debug.LogError("pLobbyUI == null");
                        }
                    }
                }
                break;

            case E_PositionState.eGameEndManager:
                //------------------------------------------------------------------------------------------------------- 
                if (CUIManager.Get.ExistUIUnit("UIGameEndManager"))
                {
                    CUIBase pGameEndManagerUI = CUIManager.Get.GenerateUIUnit("UIGameEndManager");

                    if (pGameEndManagerUI != null)
                    {
                        pGameEndManagerUI.SetVisible(false);
                        // The bottom banner is hidden only when the game-end unit was found and
                        // hidden.
                        CAdmobManager.Get.BottomBannerHide();
                    }
                    else
                    {
                        Debug.LogError("pGameEndManagerUI == null");
                    }
                }

                break;

            case E_PositionState.eRandomBoxPopup:
                //------------------------------------------------------------------------------------------------------- 
                CUIManager.Get.SetVisible("UIRandomBoxPopup", false);
                break;

            case E_PositionState.eTutorialPopup:
                //------------------------------------------------------------------------------------------------------- 
                Debug.Log("CUISetKeyName.UITutorialPopup");
                CUIManager.Get.SetVisible("UITutorialPopup", false);
                // Clearing the progress flag here means any path that pops the tutorial popup ends
                // the tutorial, not only SetNextTutorialProgress.
                CTutorialManager.Get.TutorialProgressState = false;

                Debug.Log("CGameDataManager.Get.InGameRewardItem : " + CGameDataManager.Get.InGameRewardItem);
                // When InGameRewardItem is set, closing the tutorial starts CTutorialManager's
                // coroutine, which pushes eRandomBoxPopup once gameplay is active.
                if (CGameDataManager.Get.InGameRewardItem == true)
                {
                    CTutorialManager.Get.SetAdsRewardItem();
                }
                break;

            case E_PositionState.eEmailPopup:
                //------------------------------------------------------------------------------------------------------- 
                CUIManager.Get.SetVisible("UIEmailPopup", false);
                break;
        }

        // bAddState false re-shows the state now on top without pushing it. Example: closing
        // eOption over ePause pops to ePause and makes UIPauseManager visible again. An eInGame
        // top is not trimmed again.
        InState(m_pPositionState.m_eNowState, E_PositionState.eNone, false);
    }

    /// <summary>
    /// Pops the history with IsOldState until eChangeState is current; no OutState runs, so no
    /// popup in between is hidden.
    /// </summary>
    public void ChangeState(E_PositionState eChangeState)
    {
        if (IsCheckState(eChangeState) == false)
        {
            Debug.LogError("ChangeState()::eChangeState is Not : " + eChangeState);
            return;
        }

        int nLoopCount = 0;
        // The cap ends the loop if popping never reaches the target, for instance when the history
        // empties first and IsOldState keeps returning false.
        int nLimitCount = 10000;

        bool bLoopState = true;
        while (bLoopState)
        {
            if (nLoopCount >= nLimitCount)
            {
                break;
            }

            if (eChangeState == m_pPositionState.m_eNowState)
            {
                bLoopState = false;
            }
            else
            {
                IsOldState();
            }

            nLoopCount++;
        }

        if (nLoopCount >= nLimitCount)
        {
            Debug.LogError("ChangeState() Loop Error : " + eChangeState + ", nLoopCount = " + nLoopCount);
            return;
        }
    }

    private bool IsSpecialBackStateCheck()
    {
        bool bSpecialState = false;

        switch (m_pPositionState.m_eNowState)
        {
            case E_PositionState.eLogo:
            case E_PositionState.eLobby:
            case E_PositionState.eOption:
            case E_PositionState.ePause:
            case E_PositionState.eInGame:
                break;
        }

        return bSpecialState;
    }

    private void CheckAdmobShowState()
    {
    }

    /// <summary>
    /// m_bBackKeyUsable starts false and is set to true in the shown code but never back to false,
    /// so the delay gate applies only at the start.
    /// </summary>
    private bool m_bBackKeyUsable = false;
    private float m_fBackCheckTime = 0.5f;
    private float m_fBackCheckTick = 0.5f;
    private void Update()
    {
        if (m_bBackKeyUsable == false)
        {
            // Starting the tick at the threshold opens the gate on the first Update: 0.5 +
            // deltaTime reaches 0.5, the flag turns true and the tick drops to deltaTime. Escape
            // is read only from the next frame, because the key check is in the else branch.
            m_fBackCheckTick += Time.deltaTime;
            if (m_fBackCheckTick >= m_fBackCheckTime)
            {
                m_bBackKeyUsable = true;
                m_fBackCheckTick -= m_fBackCheckTime;
            }
            else
            {
                return;
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // While CGameDataManager reports a waiting state, Escape is ignored entirely.
                if (CGameDataManager.Get.CheckWaitingState == true)
                {
                    return;
                }

                switch (CSceneManager.Get.CurrentScene.SceneType)
                {
                    case E_SceneType.eLogo:

                        break;
                    case E_SceneType.eLobby:

                        // Escape at the bare lobby opens the game-end screen instead of popping,
                        // since nothing lies above the lobby.
                        if (m_pPositionState.m_eNowState == E_PositionState.eLobby)
                        {
                            Get.InState(E_PositionState.eGameEndManager, E_PositionState.eNone, true);
                            return;
                        }

                        if (CUIManager.Get.ExistUIUnit("UIRewardRandomItemPopup"))
                        {
                            Debug.Log("CUISetKeyName.UIRewardRandomItemPopup");
                            CUIRewardRandomItemPopup pRewardRandomItemPopupUI = CUIManager.Get.GetUIUnit("UIRewardRandomItemPopup") as CUIRewardRandomItemPopup;

                            if (pRewardRandomItemPopupUI != null)
                            {
                                // Once the random item popup has finished opening, Escape resets
                                // it and moves on to the stage start popup rather than closing it.
                                if (pRewardRandomItemPopupUI.m_eItemOpenStateType == E_RandomItemOpenState.eFinishItemOpenState)
                                {
                                    pRewardRandomItemPopupUI.m_eItemOpenStateType = E_RandomItemOpenState.eNone;
                                    pRewardRandomItemPopupUI.m_pReceiptItemPopup.SetLobbyReset();
                                    Get.InState(E_PositionState.eStageStartPopup, E_PositionState.eNone, true);
                                    return;
                                }
                            }
                            else
                            {
                                Debug.LogError("pRewardRandomItemPopupUI == null");
                            }
                        }

                        if (CUIManager.Get.ExistUIUnit("UIOptionManager"))
                        {
                            CAdmobManager.Get.TopBannerHide();
                        }

                        OutState(E_PositionState.eNone);
                        break;

                    case E_SceneType.eInGame:

                        // Escape does nothing while the random box or result screen is on top.
                        if (m_pPositionState.m_eNowState == E_PositionState.eRandomBoxPopup)
                        {
                            return;
                        }

                        if (m_pPositionState.m_eNowState == E_PositionState.eResultManager)
                        {
                            return;
                        }

                        if (m_pPositionState.m_eNowState == E_PositionState.eInGame)
                        {
                            Debug.Log("m_pPositionState.m_eNowState : " + m_pPositionState.m_eNowState);
                            if (CUIManager.Get.ExistUIUnit("UIInGameManager"))
                            {
                                CUIInGameManager pInGameManagerUI = CUIManager.Get.GetUIUnit("UIInGameManager") as CUIInGameManager;

                                if (pInGameManagerUI != null)
                                {
                                    // During play, Escape cancels a pending ad reward when its
                                    // popup is open and otherwise opens the pause menu; either way
                                    // it returns before OutState.
                                    if(pInGameManagerUI.AdsPopupOpen)
                                    {
                                        pInGameManagerUI.FaileAdmobReward();
                                    }
                                    else
                                    {
                                        Get.InState(E_PositionState.ePause, E_PositionState.eNone, true);
                                    }
                                    return;
                                }
                                else
                                {
                                    Debug.LogError("pInGameManagerUI == null");
                                }
                            }
                        }

                        if (m_pPositionState.m_eNowState == E_PositionState.eMissionFailPopup)
                        {
                            // The presence check is made on UIInGameManager before the mission
                            // fail popup is fetched. When the popup is found, Escape only cancels
                            // an open ad reward and never closes the popup.
                            if (CUIManager.Get.ExistUIUnit("UIInGameManager"))
                            {
                                CUIMissionFailPopup pMissionFailPopupUI = CUIManager.Get.GetUIUnit("UIMissionFailPopup") as CUIMissionFailPopup;

                                if (pMissionFailPopupUI != null)
                                {
                                    if(pMissionFailPopupUI.AdsPopupOpen)
                                    {
                                        pMissionFailPopupUI.FaileAdmobReward();
                                    }
                                    return;
                                }
                                else
                                {
                                    Debug.LogError("pMissionFailPopupUI == null");
                                }
                            }
                        }

                        if (m_pPositionState.m_eNowState == E_PositionState.eResultManager)
                        {
                            if (CUIManager.Get.ExistUIUnit("UIResultManager"))
                            {
                                CUIResultManager pResultManagerUI = CUIManager.Get.GetUIUnit("UIResultManager") as CUIResultManager;

                                if (pResultManagerUI != null)
                                {
                                    pResultManagerUI.SetStageSlotInfo();
                                }
                                else
                                {
                                    Debug.LogError("pResultManagerUI == null");
                                }
                            }
                        }

                        // Every other case pops the current state, hiding its UI and re-showing
                        // the one beneath.
                        OutState(E_PositionState.eNone);
                        break;
                }
            }
        }
    }

    public void OnGameQuitMessageOK()
    {
        Debug.Log("OnGameQuitMessageOK()");
        CProjectManager.Get.ApplicationQuit();
    }

    public void OnGameQuitMessageCancel()
    {
        Debug.Log("OnGameQuitMessageCancel()");
        // Cancelling pops the current state through OutState, so the screen below is shown again.
        OutState(E_PositionState.eNone);
    }
}
