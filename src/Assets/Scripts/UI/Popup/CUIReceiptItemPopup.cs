/*
 * Shows the popup that opens a random reward. SetReceiptItemPopupInfo resets the popup, draws one
 * reward from the script reward table weighted by ItemRate, shows its icon, grants it to the
 * player and saves, then fills the description and amount labels. The draw fills a 100-slot table
 * with reward indices and then picks one slot at random. OnClickReceiptItem finishes the flow by
 * refreshing the lobby or the in-game result screen and changing the position state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ClientData;

public sealed class CUIReceiptItemPopup : MonoBehaviour
{
    [SerializeField]
    private CUIRewardRandomItemPopup m_mainParent;

    [SerializeField]
    private UIButton m_btnReceiptItem;

    [SerializeField]
    private UILabel m_labelReceipt;

    [SerializeField]
    private UILabel m_labelGoldValue;

    /// <summary>
    /// Refilled from CDataScriptManager's RandomRewardTable on each draw; its count sets the index
    /// range that SetRandomRate uses.
    /// </summary>
    [SerializeField]
    private Dictionary<int, DRandomReward> m_dicRandomRewardTable;

    [SerializeField]
    public TweenScale m_MainTweenScale;

    [SerializeField]
    private GameObject[] m_objItemIcon;

    /// <summary>
    /// Reward chosen by the last draw; it is null until a draw succeeds, and the later steps skip
    /// their reward work when it is null.
    /// </summary>
    private DRandomReward m_resultRewardData;

    private int maxRandom;
    /// <summary>
    /// 100 slots, each holding an index into the ItemRate-sorted reward list; the length matches
    /// maxRandom, so a Range(0, maxRandom) roll always lands on a valid slot.
    /// </summary>
    private int[] randomValue = new int[100];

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

        // Restarts the opening scale tween from its first frame each time the popup is set up.
        m_MainTweenScale.PlayForward();
        m_MainTweenScale.ResetToBeginning();

        maxRandom = 100;
        // Clearing the result means an empty reward table leaves no reward rather than the
        // previous one.
        m_resultRewardData = null;

        for (int i = 0; i < m_objItemIcon.Length; ++i)
        {
            NGUITools.SetActive(m_objItemIcon[i], false);
        }


    }

    private void InitializeText()
    {
        m_labelReceipt.text = string.Empty;
        m_labelGoldValue.text = string.Empty;
    }

    /// <summary>
    /// Order matters: the draw must run first because the icon, payout and labels all read
    /// m_resultRewardData.
    /// </summary>
    public void SetReceiptItemPopupInfo()
    {
        Initialize();
        SetRandomItemRate();
        SetRandomItemImage();
        SetDataInfoState();
        SetGetItemDescription();
        SetGoldValue();
    }


    public void SetRandomItemRate()
    {
        Debug.Log("SetRandomItemRate()");

        m_dicRandomRewardTable = CDataScriptManager.Get.RandomRewardTable.GetDictionaryAllData();

        List<DRandomReward> listTargetData = new List<DRandomReward>();

        if (m_dicRandomRewardTable != null && m_dicRandomRewardTable.Count > 0)
        {
            foreach (var item in m_dicRandomRewardTable.Values)
            {
                listTargetData.Add(item);
            }

            // Sorted ascending by ItemRate; randomValue stores positions in this sorted list, not
            // dictionary keys.
            listTargetData = listTargetData.OrderBy(target => target.ItemRate).ToList();

            SetRandomRate(listTargetData);

            // One roll over the 100 slots picks the reward, so each reward's chance is the share
            // of slots holding its index.
            int nRandom = UnityEngine.Random.Range(0, maxRandom);

            Debug.Log("nRandom : " + nRandom);
            Debug.Log("randomValue[nRandom] : " + randomValue[nRandom]);

            m_resultRewardData = listTargetData[randomValue[nRandom]];
        }
        else
        {
            Debug.LogError("m_dicRandomRewardTable == null");
        }
    }

    /// <summary>
    /// Fills every slot by rejection sampling: pick an index uniformly, then keep it if its
    /// ItemRate is 0, or if a 0 to 99 roll is below ItemRate. With rates 20 and 80, each index is
    /// proposed half the time and kept 20% or 80% of those times, so about 20% of slots get index 0
    /// and 80% get index 1. A rate of 100 or more is always kept.
    /// </summary>
    public void SetRandomRate(List<DRandomReward> listRandomRewardTable)
    {
        for (int i = 0; i < listRandomRewardTable.Count; ++i)
        {
            Debug.Log("listRandomRewardTable[i].ItemRate : " + listRandomRewardTable[i].ItemRate);
        }

        int tableCount = m_dicRandomRewardTable.Count;

        for (int i = 0; i < randomValue.Length; ++i)
        {
            int index;

            while (true)
            {
                index = UnityEngine.Random.Range(0, tableCount);

                if (listRandomRewardTable[index].ItemRate == 0)
                {
                    randomValue[i] = index;
                    break;
                }
                else if (UnityEngine.Random.Range(0, maxRandom) < listRandomRewardTable[index].ItemRate)
                {
                    randomValue[i] = index;
                    break;
                }
            }

            Debug.Log("randomValue[i] : " + randomValue[i]);
        }


    }


    public void SetRandomItemImage()
    {
        for (int i = 0; i < m_objItemIcon.Length; ++i)
        {
            NGUITools.SetActive(m_objItemIcon[i], false);
        }

        if (m_resultRewardData != null)
        {
            // ItemNumber is 1-based, so ItemNumber 1 shows icon 0; it must not exceed the icon
            // array length.
            int itemIndex = m_resultRewardData.ItemNumber - 1;

            NGUITools.SetActive(m_objItemIcon[itemIndex], true);
        }
    }

    /// <summary>
    /// Marks the selected stage's reward as received only when a reward was drawn, grants gold or a
    /// consumable item by type, and saves account data in every case.
    /// </summary>
    public void SetDataInfoState()
    {
        //지급 상태를 완료로 변경 시킨다! (보상이 없으면 상자는 남는다)
        CGameDataManager.Get.PlayerInfo.SetRandomItemReceiptState(CGameDataManager.Get.SelectRewardStage, m_resultRewardData != null);

        //m_resultRewardData != null이면은 가능한 확률
        if (m_resultRewardData != null) 
        {
            //정산 시키고
            Debug.Log("m_resultRewardData.RandomRewardType : " + m_resultRewardData.RandomRewardType);

            switch(m_resultRewardData.RandomRewardType)
            {
                //획득!
                case eRandomRewardType.eGold:
                    CGameDataManager.Get.PlayerInfo.AddGold(m_resultRewardData.Rewardvalue);
                    break;

                case eRandomRewardType.eItem:
                    Debug.Log("m_resultRewardData.Rewardvalue : " + m_resultRewardData.Rewardvalue);
                    Debug.Log("m_resultRewardData.ItemGeneralTypeCode : " + m_resultRewardData.ItemGeneralTypeCode);

                    CGameDataManager.Get.PlayerInfo.AddConsumeItem(m_resultRewardData.Rewardvalue, m_resultRewardData.ItemGeneralTypeCode);
                    break;
            }
        }
        else
        {
            Debug.LogError("m_resultRewardData != null");
        }

        CGameDataManager.Get.SaveAccountData();
    }

    public void SetGetItemDescription()
    {
        m_labelReceipt.text = string.Empty;

        // Null-conditional: with no reward, the switch matches no case and the label stays empty.
        switch (m_resultRewardData?.RandomRewardType)
        {
            //획득!
            case eRandomRewardType.eGold:
                m_labelReceipt.text = "Get Gold";
                break;

            case eRandomRewardType.eItem:
                m_labelReceipt.text = "Get Item";
                break;
        }
    }

    public void SetGoldValue()
    {
        m_labelGoldValue.text = string.Empty;

        // Gold shows the plain amount and items show a count, so 5 becomes "X 5"; the reward's
        // icon is then activated again.
        switch (m_resultRewardData?.RandomRewardType)
        {
            //획득!
            case eRandomRewardType.eGold:
                m_labelGoldValue.text = string.Format("{0}", m_resultRewardData.Rewardvalue);
                break;

            case eRandomRewardType.eItem:
                m_labelGoldValue.text = string.Format("X {0}", m_resultRewardData.Rewardvalue);
                break;
        }

        if (m_resultRewardData != null)
        {
            int itemIndex = m_resultRewardData.ItemNumber - 1;

            NGUITools.SetActive(m_objItemIcon[itemIndex], true);
        }
    }

    /// <summary>
    /// Acts only in the lobby scene: resets the lobby UI and, for a gold reward, plays its gold
    /// tween.
    /// </summary>
    public void SetLobbyReset()
    {
        if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eLobby)
        {
            if (CUIManager.Get.ExistUIUnit("UILobby"))
            {
                CUILobby pLobbyUI = CUIManager.Get.GetUIUnit("UILobby") as CUILobby;
                if (pLobbyUI != null)
                {
                    pLobbyUI.ResetLobbyInfo();

                    if (m_resultRewardData?.RandomRewardType == eRandomRewardType.eGold)
                    {
                        pLobbyUI.UpdateGoldTween();
                    }
                }
                else
                {
                    Debug.LogError("pLobbyUI == null");
                }
            }
            else
            {
                Debug.LogWarning("CUIManager.Get.ExistUIUnit(CUISetKeyName.UILobby) == false");
            }
        }
    }

    #region UI Button Event
    /// <summary>
    /// Confirm button. In the lobby, it refreshes the lobby and enters the stage start popup state,
    /// passing the current state. In game, it refreshes the result screen's stage slots and leaves
    /// the current state. Other scene types do nothing.
    /// </summary>
    public void OnClickReceiptItem()
    {
        Debug.Log("OnClickReceiptItem()");

        if (Input.touchCount > 1)
        {
            return;
        }

        if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eLobby)
        {
            SetLobbyReset();
            CStateManager.Get.InState(E_PositionState.eStageStartPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        }
        else if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eInGame)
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
            else
            {
                Debug.LogError("pResultManagerUI == null");
            }

            CStateManager.Get.OutState(E_PositionState.eNone);
        }

    }
    #endregion
}
