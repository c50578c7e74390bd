/*
 * Runs a rewarded-ad popup in which each watched ad adds to a saved count, and that count climbs
 * through reward grades read from the ads-count reward table. A claim button pays the gold for the
 * reached grade and resets the count. Showing the popup runs Initialize to reset the view and
 * timers, then SetAdvertisingRewardPopupInfo to reload the table and saved count and to derive the
 * total, grade, progress bar and button states. A separate free-ad button follows the advertising
 * time manager and is rechecked about every five seconds from Update while the network flag is
 * set. Each ad button records which kind of ad is pending in m_eRewardGoldType, so the success and
 * failure callbacks know how to pay out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class CUIAdvertisingRewardPopup : CUIBase
{
    [SerializeField] UIButton m_btnClose;

    [SerializeField] UIButton m_btnGetGold;
    [SerializeField] UIButton m_btnGetGoldDisable;

    [SerializeField] UIButton m_btnShowAdvertising;
    [SerializeField] UIButton m_btnAdsGoldReceipt;

    /// <summary>
    /// Shows the player's gold; UpdateGoldTween writes it, usually one second late through
    /// SetGoldValue.
    /// </summary>
    [SerializeField] UILabel m_labelGold;

    /// <summary>
    /// The five reward label pairs are filled by position in the table's enumeration order: the
    /// first entry goes to the _1 labels and the fifth to the _20 labels.
    /// </summary>
    [SerializeField] UILabel m_labelRewardGold_1;
    [SerializeField] UILabel m_labelRewardGold_3;
    [SerializeField] UILabel m_labelRewardGold_5;
    [SerializeField] UILabel m_labelRewardGold_10;
    [SerializeField] UILabel m_labelRewardGold_20;

    [SerializeField] UILabel m_labelRewardAddGold_1;
    [SerializeField] UILabel m_labelRewardAddGold_3;
    [SerializeField] UILabel m_labelRewardAddGold_5;
    [SerializeField] UILabel m_labelRewardAddGold_10;
    [SerializeField] UILabel m_labelRewardAddGold_20;

    [SerializeField] UILabel m_labelTestAdmobDesc;

    /// <summary>
    /// The fill ratio is the current ad count divided by m_adsTotalCount.
    /// </summary>
    [SerializeField] UIProgressBar m_progressbarAdsCount;

    [SerializeField] Spine.Unity.SkeletonAnimation spine_Twinkle;

    [SerializeField]
    TweenScale m_MainTweenScale;
    [SerializeField]
    TweenScale m_Advertising;
    [SerializeField]
    TweenScale m_goldReceiptTweenScale;
    /// <summary>
    /// One pulse tween per reward slot; slot grade - 1 pulses for the reached grade, so the array
    /// needs at least as many entries as the highest grade reached.
    /// </summary>
    [SerializeField]
    TweenScale[] m_tweenScaleAdsReward;

    [SerializeField]
    GameObject m_objAdvertisingPopup;

    /// <summary>
    /// Values are read in enumeration order, and each entry's ShowAdsCount is the ad count needed
    /// to reach that position's grade.
    /// </summary>
    [SerializeField]
    Dictionary<int, DAdsCountReward> m_dicAdsCountRewardData;

    /// <summary>
    /// ShowAdsCount of the last table entry; it caps the ad count and is the progress bar's
    /// denominator.
    /// </summary>
    [SerializeField]
    int m_adsTotalCount;
    /// <summary>
    /// Ads watched since the last claim, loaded from and saved to AdsRewardCountInfo.
    /// </summary>
    [SerializeField]
    int m_nowRewardAdsCount;
    /// <summary>
    /// Number of leading table entries whose ShowAdsCount the current count has reached.
    /// </summary>
    [SerializeField]
    int m_nowAdsRewardGrade;
    [SerializeField]
    int m_adsTimeLimitRewardValue;

    /// <summary>
    /// Seconds accumulated toward the next free-ad availability check.
    /// </summary>
    [SerializeField]
    float m_nowAdsRewardTime;
    [SerializeField]
    float m_maxAdsRewardTime;
    /// <summary>
    /// Counts up while m_checkFinishGoldReceiptTime is set; once it reaches
    /// m_maxFinishGoldReceiptTime, both are cleared.
    /// </summary>
    [SerializeField]
    float m_nowFinishGoldReceiptTime;
    [SerializeField]
    float m_maxFinishGoldReceiptTime;

    [SerializeField]
    bool m_checkIndexState;
    [SerializeField]
    bool m_checkFinishGoldReceiptTime;

    /// <summary>
    /// Records the ad the player last requested; SetResultAdmobReward and FaileAdmobReward branch
    /// on it and then set it back to eNone.
    /// </summary>
    public enum E_RewardGoldType
    {
        /// <summary>
        /// No ad pending, so the result callbacks do nothing type-specific.
        /// </summary>
        eNone = -1,

        /// <summary>
        /// Ad started from the show-advertising button; on success it adds one to the count.
        /// </summary>
        eAdsRepeit,
        /// <summary>
        /// Time-limited free ad; on success it pays m_adsTimeLimitRewardValue gold.
        /// </summary>
        eAdsFree
    }
    [SerializeField]
    E_RewardGoldType m_eRewardGoldType = E_RewardGoldType.eNone;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
        // The free-ad timer only advances while the network flag is set.
        if (CGameDataManager.Get.NetworkConnect == true)
        {
            UpdateAdsRewardTime();
        }

        if (m_checkFinishGoldReceiptTime == true)
        {
            m_nowFinishGoldReceiptTime += Time.deltaTime;
            if (m_nowFinishGoldReceiptTime >= m_maxFinishGoldReceiptTime)
            {
                m_checkFinishGoldReceiptTime = false;

                m_nowFinishGoldReceiptTime = 0f;
            }
        }
    }

    public void UpdateAdsRewardTime()
    {
        // Subtracting 5 instead of zeroing keeps the overshoot: a frame that reaches 5.03 leaves
        // 0.03, so checks stay about five seconds apart. Initialize does not reset this timer, so
        // it carries over between openings.
        m_nowAdsRewardTime += Time.deltaTime;
        if (m_nowAdsRewardTime >= m_maxAdsRewardTime)
        {
            m_nowAdsRewardTime -= 5f;
            if (CAdvertisingTimeManager.Get.CheckAdsRewardTime() == true)
            {
                ActiveAdsGoldReceipt(true);
            }
            else
            {
                ActiveAdsGoldReceipt(false);
            }
        }
    }

    public void UpdateGoldTween()
    {
        // Writes the current gold straight into the label, with no counting animation.
        m_labelGold.text = CGameDataManager.Get.PlayerInfo.Gold.ToString();
    }

    /// <summary>
    /// Animates a counter label from whatever it currently shows to value by restarting its tween
    /// forward.
    /// </summary>
    void UpdateLabelCounterTween(TweenLabelCounter target, int value)
    {
        target.from = target.Value;
        target.to = value;
        target.ResetToBeginning();
        target.Play(true);
    }

    // progress bar에서 lerp 방식으로 value값을 갱신하는것을 강제 업데이트
    void LateUpdate()
    {
        m_progressbarAdsCount.ForceUpdate();
    }

    /// <summary>
    /// Shows or hides the free-ad button; both Initialize and the periodic time check call this.
    /// </summary>
    public void ActiveAdsGoldReceipt(bool bCheck)
    {
        NGUITools.SetActive(m_btnAdsGoldReceipt.gameObject, bCheck);
    }

    /// <summary>
    /// Exactly one of the enabled and disabled gold buttons ends up active: the enabled one when
    /// bCheck is true.
    /// </summary>
    public void ActiveGetGoldBtnState(bool bCheck)
    {
        NGUITools.SetActive(m_btnGetGold.gameObject, true);
        NGUITools.SetActive(m_btnGetGoldDisable.gameObject, false);

        if (bCheck == true)
        {
            NGUITools.SetActive(m_btnGetGold.gameObject, true);
            NGUITools.SetActive(m_btnGetGoldDisable.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_btnGetGold.gameObject, false);
            NGUITools.SetActive(m_btnGetGoldDisable.gameObject, true);
        }
    }

    /// <summary>
    /// Resets the view and per-opening state; SetAdvertisingRewardPopupInfo, called next by
    /// SetVisible, reloads the saved count and grade.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();
        InitSpineTwinkle();

        // PlayForward followed by ResetToBeginning restarts the open animation from its first
        // frame on every opening.
        m_MainTweenScale.PlayForward();
        m_MainTweenScale.ResetToBeginning();

        // With false the index is ignored, and every reward slot stops pulsing and returns to
        // scale 1.
        SetAdsRewardAlarmState(false, -1);

        SetGoldReceiptTweenScaleState(false);

        m_progressbarAdsCount.value = 0f;

        m_adsTotalCount = 0;
        m_nowRewardAdsCount = 0;
        m_nowAdsRewardGrade = 0;
        m_adsTimeLimitRewardValue = 500;

        m_maxAdsRewardTime = 5f;

        m_nowFinishGoldReceiptTime = 0f;
        m_maxFinishGoldReceiptTime = 2f;

        m_checkFinishGoldReceiptTime = false;

        m_eRewardGoldType = E_RewardGoldType.eNone;

        // Offline the free-ad button is always hidden; online it follows the time manager.
        if (CGameDataManager.Get.NetworkConnect == true)
        {
            if (CAdvertisingTimeManager.Get.CheckAdsRewardTime() == true)
            {
                ActiveAdsGoldReceipt(true);
            }
            else
            {
                ActiveAdsGoldReceipt(false);
            }
        }
        else
        {
            ActiveAdsGoldReceipt(false);
        }
    }

    void InitializeText()
    {
        m_labelRewardGold_1.text = string.Empty;
        m_labelRewardGold_3.text = string.Empty;
        m_labelRewardGold_5.text = string.Empty;
        m_labelRewardGold_10.text = string.Empty;
        m_labelRewardGold_20.text = string.Empty;

        m_labelRewardAddGold_1.text = string.Empty;
        m_labelRewardAddGold_3.text = string.Empty;
        m_labelRewardAddGold_5.text = string.Empty;
        m_labelRewardAddGold_10.text = string.Empty;
        m_labelRewardAddGold_20.text = string.Empty;

        m_labelTestAdmobDesc.text = string.Empty;
    }

    /// <summary>
    /// Keeps the sparkle hidden until a claim plays it.
    /// </summary>
    public void InitSpineTwinkle()
    {
        NGUITools.SetActive(spine_Twinkle.gameObject, false);
    }

    /// <summary>
    /// Activates the sparkle object and plays its "op" animation once on track 0, without looping.
    /// </summary>
    public void PlaySpineTwinkle()
    {
        NGUITools.SetActive(spine_Twinkle.gameObject, true);
        spine_Twinkle.AnimationState.SetAnimation(0, "op", false);
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);

        // Initialize must run first: it zeroes the count, grade and total, which
        // SetAdvertisingRewardPopupInfo then rebuilds from saved data.
        if (visible == true)
        {
            Initialize();
            SetAdvertisingRewardPopupInfo();
        }
    }

    /// <summary>
    /// Showing the notice panel also restarts its scale tween; a failed repeat ad opens it and
    /// OnClickOK closes it.
    /// </summary>
    public void SetAdvertisingPopup(bool bCheck)
    {
        if (bCheck == true)
        {
            m_Advertising.PlayForward();
            m_Advertising.ResetToBeginning();
        }

        NGUITools.SetActive(m_objAdvertisingPopup, bCheck);
    }

    public void SetAdvertisingRewardPopupInfo()
    {
        SetAdvertisingPopup(false);

        m_dicAdsCountRewardData = CDataScriptManager.Get.AdsCountRewardTable.GetDictionaryAllData();
        Debug.Log("m_dicAdsCountRewardData.Count : " + m_dicAdsCountRewardData.Count);

        // Nothing beyond the table load happens unless player data exists and the table has at
        // least one entry; otherwise only an error is logged.
        if (CGameDataManager.Get.PlayerInfo != null)
        {
            if (m_dicAdsCountRewardData.Count > 0)
            {
                SetGoldValue();
                SetRewardGoldValue();

                // Count, total and grade must be known before the progress bar and claim button
                // are set, because both read them.
                SetAdsShowCountState();
                SetProgressbarState();

                SetGetGoldState();

                // Each SetGoldValue call schedules its own delayed label write, so two writes run
                // one second later.
                SetGoldValue();
            }
            else
            {
                Debug.LogError("m_dicAdsCountRewardData.Count == 0");
            }
        }
        else
        {
            Debug.LogError("CGameDataManager.Get.PlayerInfo == null");
        }
    }

    public void SetGetGoldState()
    {
        bool bStateCheck = CheckAdsCountState();

        if (bStateCheck == true)
        {
            ActiveGetGoldBtnState(true);
        }
        else
        {
            ActiveGetGoldBtnState(false);
        }
    }

    public void SetGoldValue()
    {
        // Calls UpdateGoldTween one second later by its method name, so renaming that method
        // breaks this call.
        Invoke("UpdateGoldTween", 1f);
    }

    public void SetRewardGoldValue()
    {
        // Clears every label first, so slots without a table entry stay blank.
        m_labelRewardGold_1.text = string.Empty;
        m_labelRewardGold_3.text = string.Empty;
        m_labelRewardGold_5.text = string.Empty;
        m_labelRewardGold_10.text = string.Empty;
        m_labelRewardGold_20.text = string.Empty;

        m_labelRewardAddGold_1.text = string.Empty;
        m_labelRewardAddGold_3.text = string.Empty;
        m_labelRewardAddGold_5.text = string.Empty;
        m_labelRewardAddGold_10.text = string.Empty;
        m_labelRewardAddGold_20.text = string.Empty;

        if (m_dicAdsCountRewardData != null)
        {
            List<DAdsCountReward> listAdsCountReward_Value = m_dicAdsCountRewardData.Values.ToList<DAdsCountReward>();

            // Entries past the fifth have no matching case and are skipped.
            for (int i = 0; i < listAdsCountReward_Value.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            m_labelRewardGold_1.text = listAdsCountReward_Value[i].Rewardvalue.ToString();

                            // The bonus label is filled only for a positive bonus; zero leaves it
                            // blank.
                            if (listAdsCountReward_Value[i].AddRewardvalue > 0)
                            {
                                m_labelRewardAddGold_1.text = string.Format("+{0}", listAdsCountReward_Value[i].AddRewardvalue);
                            }
                        }
                        break;

                    case 1:
                        {
                            m_labelRewardGold_3.text = listAdsCountReward_Value[i].Rewardvalue.ToString();

                            if (listAdsCountReward_Value[i].AddRewardvalue > 0)
                            {
                                m_labelRewardAddGold_3.text = string.Format("+{0}", listAdsCountReward_Value[i].AddRewardvalue);
                            }
                        }
                        break;

                    case 2:
                        {
                            m_labelRewardGold_5.text = listAdsCountReward_Value[i].Rewardvalue.ToString();

                            if (listAdsCountReward_Value[i].AddRewardvalue > 0)
                            {
                                m_labelRewardAddGold_5.text = string.Format("+{0}", listAdsCountReward_Value[i].AddRewardvalue);
                            }
                        }
                        break;

                    case 3:
                        {
                            m_labelRewardGold_10.text = listAdsCountReward_Value[i].Rewardvalue.ToString();

                            if (listAdsCountReward_Value[i].AddRewardvalue > 0)
                            {
                                m_labelRewardAddGold_10.text = string.Format("+{0}", listAdsCountReward_Value[i].AddRewardvalue);
                            }
                        }
                        break;

                    case 4:
                        {
                            m_labelRewardGold_20.text = listAdsCountReward_Value[i].Rewardvalue.ToString();

                            if (listAdsCountReward_Value[i].AddRewardvalue > 0)
                            {
                                m_labelRewardAddGold_20.text = string.Format("+{0}", listAdsCountReward_Value[i].AddRewardvalue);
                            }
                        }
                        break;
                }
            }
        }
        else
        {
            Debug.LogError("m_dicAdsCountRewardData == null");
        }
    }

    public void SetAdsShowCountState()
    {
        m_adsTotalCount = 0;
        m_nowRewardAdsCount = 0;
        m_nowAdsRewardGrade = 0;

        List<DAdsCountReward> listAdsCountRewardData = m_dicAdsCountRewardData.Values.ToList<DAdsCountReward>();

        // The last entry's threshold becomes the total; with thresholds of, say, 1, 3, 5, 10 and
        // 20, the total is 20.
        m_adsTotalCount = listAdsCountRewardData.Last().ShowAdsCount;
        Debug.Log("m_adsTotalCount : " + m_adsTotalCount);

        m_nowRewardAdsCount = CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount;

        // A saved grade of 0 is rewritten to 1, with the receipt state set to eReceiptImpossible,
        // and saved at once; this changes only saved data, not m_nowAdsRewardGrade.
        if(CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardGrade == 0)
        {
            CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardGrade = 1;
            CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.eAdsGoldReceiptState = eAdsGoldReceiptState.eReceiptImpossible;
            CGameDataManager.Get.SaveAccountData();
        }

        Debug.Log("m_nowRewardAdsCount : " + m_nowRewardAdsCount);

        int nCount = 0;

        // The grade counts the leading entries the count has reached and stops at the first
        // threshold above it. With thresholds 1, 3, 5, 10, 20 and a count of 4, entries 1 and 3
        // pass and 5 ends the loop, giving grade 2. A count of 0 with a first threshold above 0
        // leaves grade 0.
        foreach (DAdsCountReward value in m_dicAdsCountRewardData.Values)
        {
            if (m_nowRewardAdsCount >= value.ShowAdsCount)
            {
                nCount++;
                m_nowAdsRewardGrade = nCount;
            }
            else
            {
                break;
            }
        }

        Debug.Log("m_nowAdsRewardGrade : " + m_nowAdsRewardGrade);
    }

    public void SetProgressbarState()
    {
        // Example: 4 of 20 ads gives 0.2.
        m_progressbarAdsCount.value = (float)m_nowRewardAdsCount / (float)m_adsTotalCount;

        // All slots are cleared before one pulses, so only the reached grade's slot animates;
        // grade 2 pulses index 1.
        if(m_nowAdsRewardGrade > 0)
        {
            SetAdsRewardAlarmState(false, -1);
            SetAdsRewardAlarmState(true, m_nowAdsRewardGrade - 1);
        }
        else
        {
            SetAdsRewardAlarmState(false, -1);
        }
    }

    /// <summary>
    /// Claim: pays the current grade's gold, then resets the count to 0 and the grade to 1 and
    /// saves; with no ad counted, nothing happens.
    /// </summary>
    public void SetAdsRewardCountState()
    {
        if (m_nowRewardAdsCount >= 1)
        {
            SetAdsRewardGoldState();

            // Because the grade becomes 1, not 0, the SetProgressbarState below empties the bar
            // but still pulses slot 0.
            m_nowRewardAdsCount = 0;
            m_nowAdsRewardGrade = 1;

            CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount = m_nowRewardAdsCount;
            CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardGrade = m_nowAdsRewardGrade;
            CGameDataManager.Get.SaveAccountData();

            SetProgressbarState();
        }
    }

    /// <summary>
    /// Pays Rewardvalue plus AddRewardvalue of the first entry whose AdsCountGrade equals the
    /// current grade, e.g. 100 + 20 = 120 gold. If no entry matches, no gold is added, yet the
    /// caller still resets the count.
    /// </summary>
    public void SetAdsRewardGoldState()
    {
        foreach (DAdsCountReward value in m_dicAdsCountRewardData.Values)
        {
            if (value.AdsCountGrade == m_nowAdsRewardGrade)
            {
                int goldValue = value.Rewardvalue + value.AddRewardvalue;
                Debug.Log("goldValue : " + goldValue);

                CGameDataManager.Get.PlayerInfo.AddGold(goldValue);

                // The lobby's gold display is refreshed only when a lobby UI unit exists;
                // otherwise a warning is logged, and the gold is still saved.
                if (CUIManager.Get.ExistUIUnit("UILobby"))
                {
                    CUILobby pLobbyUI = CUIManager.Get.GetUIUnit("UILobby") as CUILobby;
                    if (pLobbyUI != null)
                    {
                        pLobbyUI.UpdateGoldTween();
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

                CGameDataManager.Get.SaveAccountData();

                break;
            }
        }

        UpdateGoldTween();
    }

    /// <summary>
    /// true pulses only slot nIndex, which must be a valid array index; false ignores nIndex,
    /// disables every slot's tween and snaps each back to scale 1.
    /// </summary>
    public void SetAdsRewardAlarmState(bool bCheck, int nIndex)
    {
        if (bCheck == true)
        {
            Debug.Log("bCheck : " + bCheck);

            m_tweenScaleAdsReward[nIndex].enabled = bCheck;
            m_tweenScaleAdsReward[nIndex].from = new Vector3(1f, 1f, 1f);
            m_tweenScaleAdsReward[nIndex].to = new Vector3(1.2f, 1.2f, 1f);
            m_tweenScaleAdsReward[nIndex].PlayForward();
            m_tweenScaleAdsReward[nIndex].ResetToBeginning();
        }
        else
        {
            for (int i = 0; i < m_tweenScaleAdsReward.Length; i++)
            {
                m_tweenScaleAdsReward[i].enabled = bCheck;
                m_tweenScaleAdsReward[i].from = new Vector3(1f, 1f, 1f);
                m_tweenScaleAdsReward[i].to = new Vector3(1.2f, 1.2f, 1f);
                // Disabling a tween leaves its object at whatever scale it had reached, so the
                // scale is set back by hand.
                m_tweenScaleAdsReward[i].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Uses the same pulse-or-reset pattern for the gold receipt effect, which a claim starts and
    /// OnEventFinishGoldReceipt stops.
    /// </summary>
    public void SetGoldReceiptTweenScaleState(bool bCheck)
    {
        if (bCheck == true)
        {
            m_goldReceiptTweenScale.enabled = bCheck;
            m_goldReceiptTweenScale.from = new Vector3(1f, 1f, 1f);
            m_goldReceiptTweenScale.to = new Vector3(1.2f, 1.2f, 1f);
            m_goldReceiptTweenScale.PlayForward();
            m_goldReceiptTweenScale.ResetToBeginning();
        }
        else
        {
            m_goldReceiptTweenScale.enabled = bCheck;
            m_goldReceiptTweenScale.from = new Vector3(1f, 1f, 1f);
            m_goldReceiptTweenScale.to = new Vector3(1.2f, 1.2f, 1f);
            m_goldReceiptTweenScale.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Success path for a rewarded ad, branching on the type recorded when its button was clicked.
    /// </summary>
    public void SetResultAdmobReward()
    {
        Debug.Log("SetResultAdmobReward()");

        switch (m_eRewardGoldType)
        {
            case E_RewardGoldType.eAdsRepeit:
                {
                    // Counts one more ad, capped at the total, then updates the grade, saved data
                    // and progress bar.
                    AddAdsRewardCount(1);
                }
                break;

            case E_RewardGoldType.eAdsFree:
                {
                    // Hides the free-ad button, pays the fixed reward, records the time through
                    // the time manager and hides the lobby's time-limited ad entry.
                    ActiveAdsGoldReceipt(false);
                    CGameDataManager.Get.PlayerInfo.AddGold(m_adsTimeLimitRewardValue);
                    UpdateGoldTween();
                    CAdvertisingTimeManager.Get.SaveAdsRewardTime();

                    if (CUIManager.Get.ExistUIUnit("UILobby"))
                    {
                        CUILobby pLobbyUI = CUIManager.Get.GetUIUnit("UILobby") as CUILobby;
                        if (pLobbyUI != null)
                        {
                            pLobbyUI.UpdateGoldTween();
                            pLobbyUI.ActiveTimeLimitAdsReward(false);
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
                break;

            default:
                break;
        }

        // Runs for every type, eNone included: refreshes the claim button, clears the pending type
        // and saves.
        SetGetGoldState();
        m_eRewardGoldType = E_RewardGoldType.eNone;

        CGameDataManager.Get.SaveAccountData();

        // Can only turn the flag off: when it is set and the device reports no reachability, it
        // becomes false; otherwise it stays true.
        if (CGameDataManager.Get.NetworkConnect == true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                CGameDataManager.Get.NetworkConnect = false;
            }
            else
            {
                CGameDataManager.Get.NetworkConnect = true;
            }
        }
    }

    /// <summary>
    /// A failed repeat ad opens the notice panel, a failed free ad changes nothing, and the pending
    /// type is cleared either way.
    /// </summary>
    public void FaileAdmobReward()
    {
        Debug.Log("FaileAdmobReward()");

        switch (m_eRewardGoldType)
        {
            case E_RewardGoldType.eAdsRepeit:
                {
                    SetAdvertisingPopup(true);
                }
                break;

            case E_RewardGoldType.eAdsFree:
                {
                    
                }
                break;

            default:
                break;
        }

        m_eRewardGoldType = E_RewardGoldType.eNone;
    }

    /// <summary>
    /// Adds addCount, capped at m_adsTotalCount, recomputes the grade as SetAdsShowCountState does,
    /// saves both and refreshes the bar. At 19 of 20, adding 1 gives 20, and adding again stays at
    /// 20.
    /// </summary>
    public void AddAdsRewardCount(int addCount)
    {
        m_nowRewardAdsCount += addCount;

        if(m_nowRewardAdsCount >= m_adsTotalCount)
        {
            m_nowRewardAdsCount = m_adsTotalCount;
        }

        // The grade is not cleared before the loop, so a count that reaches no threshold keeps the
        // previous grade.
        int nCount = 0;

        foreach (DAdsCountReward value in m_dicAdsCountRewardData.Values)
        {
            if (m_nowRewardAdsCount >= value.ShowAdsCount)
            {
                nCount++;
                m_nowAdsRewardGrade = nCount;
            }
            else
            {
                break;
            }
        }

        Debug.Log("m_nowAdsRewardGrade : " + m_nowAdsRewardGrade);

        CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount = m_nowRewardAdsCount;
        CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardGrade = m_nowAdsRewardGrade;
        CGameDataManager.Get.SaveAccountData();

        SetProgressbarState();
    }

    /// <summary>
    /// True once at least one ad is counted; the claim button state and OnClickGetGold both depend
    /// on it.
    /// </summary>
    public bool CheckAdsCountState()
    {
        bool bState = false;

        if (m_nowRewardAdsCount >= 1)
        {
            bState = true;
        }

        return bState;
    }

    /// <summary>
    /// Shows a waiting UI and starts the rewarded ad, then yields one frame at a time until
    /// CAdmobManager reports the ad finished, and finally removes the waiting UI.
    /// </summary>
    IEnumerator StartAdmobRewardShow()
    {
        CUIManager.Get.CreateWaitingUI(true, true);

        CAdmobManager.Get.RewardShow();
        while (CAdmobManager.Get.isFinishRewardAD == false)
        {
            yield return null;
        }

        CUIManager.Get.RemoveWaitingUI();

        yield return null;
    }

    //----------------------------------------------------------

    public void OnClickClose()
    {
        Debug.Log("OnClickClose()");

        // Taps made while more than one finger is on screen are ignored; every click handler here
        // starts with this check.
        if (Input.touchCount > 1)
        {
            return;
        }

        CStateManager.Get.OutState(E_PositionState.eNone);
    }

    public void OnClickGetGold()
    {
        Debug.Log("OnClickGetGold()");

        if (Input.touchCount > 1)
        {
            return;
        }

        bool bStateCheck = CheckAdsCountState();

        if (bStateCheck == true)
        {
            // Pays and resets first, so the SetGetGoldState below switches to the disabled button.
            SetAdsRewardCountState();

            PlaySpineTwinkle();

            SetGoldReceiptTweenScaleState(true);

            CSoundManager.Get.PlaySound(Vector3.zero, "GoldReceipt", 0f);
        }

        // Runs even when nothing was claimed, keeping the button in step with the count.
        SetGetGoldState();
    }

    /// <summary>
    /// The disabled button only absorbs taps; it has no action.
    /// </summary>
    public void OnClickGetGoldDisable()
    {
        Debug.Log("OnClickGetGoldDisable()");

        if (Input.touchCount > 1)
        {
            return;
        }
    }

    public void OnClickShowAdvertising()
    {
        Debug.Log("OnClickShowAdvertising()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Without the network flag nothing happens. The pending type is set before the ad starts,
        // so the result callback knows to add to the count.
        if (CGameDataManager.Get.NetworkConnect == false)
        {
            return;
        }

        m_eRewardGoldType = E_RewardGoldType.eAdsRepeit;
        CAdmobManager.Get.RewardShow();
    }

    public void OnClickOK()
    {
        Debug.Log("OnClickOK()");

        if (Input.touchCount > 1)
        {
            return;
        }

        SetAdvertisingPopup(false);
    }

    public void OnClickAdsGoldReceipt()
    {
        Debug.Log("OnClickAdsGoldReceipt()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // No network check here, unlike the repeat ad; the free ad is marked pending before it is
        // shown.
        m_eRewardGoldType = E_RewardGoldType.eAdsFree;
        CAdmobManager.Get.RewardShow();
    }

    /// <summary>
    /// Starts the two-second finish timer that Update checks, and stops the receipt pulse,
    /// resetting its scale.
    /// </summary>
    public void OnEventFinishGoldReceipt()
    {
        Debug.Log("OnEventFinishGoldReceipt()");

        m_checkFinishGoldReceiptTime = true;
        SetGoldReceiptTweenScaleState(false);
    }
}
