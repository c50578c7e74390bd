/*
 * Draws one random reward from the RandomRewardTable each time it is shown, displays its icon,
 * grants it to the player and saves. Initialize fixes the order: reset maxRandom and the result,
 * pick the reward (SetRandomItemRate, which fills randomValue through SetRandomRate), show the
 * matching icon, then apply the reward. The receipt button refreshes the lobby UI and opens the
 * stage start popup in the lobby, or leaves the state in game.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public sealed class CUIRandomItemReceiptPopup : CUIBase
{
    //  보상 받았어요 버튼
    [SerializeField]
    private UIButton m_btnReceiptItem;

    [SerializeField]
    public TweenScale m_MainTweenScale;

    [SerializeField]
    private Dictionary<int, DRandomReward> m_dicRandomRewardTable;

    [SerializeField]
    private GameObject[] m_objItemIcon;

    /// <summary>
    /// Pool of 100 indices into the rate-sorted reward list, filled by SetRandomRate; each index
    /// appears roughly in proportion to its entry's ItemRate.
    /// </summary>
    int[] randomValue = new int[100];

    private DRandomReward m_resultRewardData;

    //	기본 최대 숫자
    private int maxRandom;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();

        // Starts the scale tween and rewinds it, so the popup scales in from its start values on
        // every opening.
        m_MainTweenScale.PlayForward();
        m_MainTweenScale.ResetToBeginning();

        // Must be set before SetRandomItemRate, because it is both the draw range into randomValue
        // and the acceptance scale in SetRandomRate. It must not exceed randomValue's length.
        maxRandom = 100;

        m_resultRewardData = null;

        for (int i = 0; i < m_objItemIcon.Length; i++)
        {
            NGUITools.SetActive(m_objItemIcon[i], false);
        }

        SetRandomItemRate();

        SetRandomItemImage();

        SetDataInfoState();
    }

    private void InitializeText()
    {
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);

        if (visible == true)
        {
            Initialize();
        }
    }    

    public void SetRandomItemRate()
    {
        Debug.Log("SetRandomItemRate()");
        
        m_dicRandomRewardTable = CDataScriptManager.Get.RandomRewardTable.GetDictionaryAllData();

        List<DRandomReward> listRandomRewardTable = new List<DRandomReward>();
        
        if (m_dicRandomRewardTable != null && m_dicRandomRewardTable.Count > 0)
        {
            foreach (DRandomReward data in m_dicRandomRewardTable.Values)
            {
                listRandomRewardTable.Add(data);
            }

            // Sorting ascending by ItemRate fixes the index order that the randomValue entries
            // refer to.
            listRandomRewardTable = listRandomRewardTable.OrderBy(target => target.ItemRate).ToList();
            
            SetRandomRate(listRandomRewardTable);

            //	최대 숫자 안에서 무작위 숫자 뽑기
            var random = UnityEngine.Random.Range(0, maxRandom);            
            // A uniform slot from 0 to 99 picks an index from the pool, so entries are chosen in
            // proportion to their rate. Only the rate is kept, and all entries sharing that rate
            // are pooled below.
            var randomItemRate = listRandomRewardTable[randomValue[random]].ItemRate;            
            var findRandomDataList = m_dicRandomRewardTable.Values.Where(data => data.ItemRate == randomItemRate).ToList();

            // Entries with an equal ItemRate are chosen among uniformly; with a single match, the
            // loop returns the first entry having that rate.
            if (findRandomDataList.Count >= 2)
            {
                var range = Random.Range(0, findRandomDataList.Count);
                m_resultRewardData = findRandomDataList[range];
            }
            else
            {
                foreach (DRandomReward data in m_dicRandomRewardTable.Values)
                {                    
                    if (data.ItemRate == randomItemRate)
                    {
                        m_resultRewardData = data;
                        return;
                    }
                }
            }            
        }
        else
        {
            Debug.LogError("m_dicRandomRewardTable == null");
        }
    }

    public void SetRandomRate(List<DRandomReward> listRandomRewardTable)
    {
        // listCount equals the sorted list's length because the list was built from this same
        // dictionary.
        int listCount = m_dicRandomRewardTable.Count;

        for (int i = 0; i < randomValue.Length; )
        {
            var getDefaultRandomNumber = UnityEngine.Random.Range(0, listCount);            

            // Rejection sampling keeps a uniform index with chance ItemRate/maxRandom. With rates
            // 10 and 30, picks are kept 10% and 30% of the time, so about a quarter of the slots
            // hold the first index and three quarters the second.
            if (UnityEngine.Random.Range(0, maxRandom) < listRandomRewardTable[getDefaultRandomNumber].ItemRate)
            {
                randomValue[i] = getDefaultRandomNumber;
                ++i;
            }
        }
    }

    public void SetRandomItemImage()
    {
        for (int i = 0; i < m_objItemIcon.Length; i++)
        {
            NGUITools.SetActive(m_objItemIcon[i], false);
        }

        if (m_resultRewardData != null)
        {
            // ItemNumber is one-based: ItemNumber 3 activates m_objItemIcon[2].
            int itemIndex = m_resultRewardData.ItemNumber-1;
            NGUITools.SetActive(m_objItemIcon[itemIndex], true);
        }
    }

    public void SetDataInfoState()
    {
        // Records for the selected reward stage whether a reward was drawn, before granting it.
        CGameDataManager.Get.PlayerInfo.SetRandomItemReceiptState(CGameDataManager.Get.SelectRewardStage, m_resultRewardData != null);

        if (m_resultRewardData != null)
        {
            Debug.Log("m_resultRewardData.RandomRewardType : " + m_resultRewardData.RandomRewardType);
            // Gold adds Rewardvalue to the player's gold, and items add Rewardvalue of the item
            // type code. Other types grant nothing but are still saved below.
            switch (m_resultRewardData.RandomRewardType)
            {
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

        // Saving happens on every call, including when no reward was drawn.
        CGameDataManager.Get.SaveAccountData();
    }

    public void SetLobbyReset()
    {
        if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eLobby)
        {
            if (CUIManager.Get.ExistUIUnit("UILobby"))
            {
                CUILobby pLobbyUI = (CUIManager.Get.GetUIUnit("UILobby") as CUILobby);

                if (pLobbyUI != null)
                {
                    pLobbyUI.ResetLobbyInfo();

                    // The null-conditional makes a null result skip the gold tween.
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

            // Enters the stage start popup with the current state recorded as the previous one;
            // scenes other than lobby and in-game do nothing.
            CStateManager.Get.InState(E_PositionState.eStageStartPopup, CStateManager.Get.m_pPositionState.m_eNowState, true);
        }
        else if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eInGame)
        {
            CStateManager.Get.OutState(E_PositionState.eNone);
        }
    }
}
