/*
 * Keeps a running clock for rewarded-ad cooldowns and decides whether each of two rewards, a
 * general one and a gold one, may be claimed again. Initialize sets the wait to 20 minutes and
 * calls SetLastSaveTime. That call seeds the clock from the device's local time, loads both
 * last-claim times from the registry through CRegistManager and turns on per-frame ticking. Update
 * then advances the clock one second for each accumulated second of frame time. The Check methods
 * compare the clock with a last-claim time, and the Save methods persist the clock string and make
 * it the new last-claim time.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 광고 보상 시청 가능 시간 관리 매니저
/// </summary>
public sealed class CAdvertisingTimeManager : MonoBehaviour
{
    public static class ObjectName
    {
        public const string Owner = "AdvertisingTimeManager";
    }

    /// <summary>
    /// Timestamps are kept both as strings of six semicolon-separated fields
    /// (year;month;day;hour;minute;second), the form written to the registry, and as DateTime
    /// values used for arithmetic.
    /// </summary>
    public string m_strLastSaveTime;
    public string m_strGoldRewardLastSaveTime;
    public string m_strUpdateNowTime;

    /// <summary>
    /// Split copy of the clock's fields; the NowUpdateDataTime setter keeps them in step with the
    /// DateTime, and UpdateAdsTime builds NowUpdateTime from them.
    /// </summary>
    private int m_nowYear;
    private int m_nowMonth;
    private int m_nowDay;
    private int m_nowHour;
    private int m_nowMinute;
    private int m_nowSecond;

    /// <summary> 광고 보상 재시청 대기 시간(분) </summary>
    public int m_rewardGetTime;

    private float m_fNowElapseTime;
    /// <summary>
    /// Gates ticking in Update; it stays false until SetLastSaveTime runs, so the clock does not
    /// move before it has been seeded.
    /// </summary>
    private bool m_checkAdsTimeState;

    private DateTime m_nowUpdateDataTime;
    private DateTime m_lastSaveAdsDataTime;
    private DateTime m_lastSaveGoldRewardAdsDataTime;

    //---------------------------------------------------------------------------------------------------
    /// <summary> 광고 시간 매니저 접근 포인터 </summary>
    //---------------------------------------------------------------------------------------------------
    public static CAdvertisingTimeManager Get { get { return CProjectManager.Get.AdvertisingTimeManager; } }

    public string LastSaveTime
    {
        get { return m_strLastSaveTime; }
        set { m_strLastSaveTime = value; }
    }

    public string GoldRewardLastSaveTime
    {
        get { return m_strGoldRewardLastSaveTime; }
        set { m_strGoldRewardLastSaveTime = value; }
    }

    public string NowUpdateTime
    {
        get { return m_strUpdateNowTime; }
        set { m_strUpdateNowTime = value; }
    }

    public int NowYear
    {
        get { return m_nowYear; }
        set { m_nowYear = value; }
    }

    public int NowMonth
    {
        get { return m_nowMonth; }
        set { m_nowMonth = value; }
    }

    public int NowDay
    {
        get { return m_nowDay; }
        set { m_nowDay = value; }
    }

    public int NowHour
    {
        get { return m_nowHour; }
        set { m_nowHour = value; }
    }

    public int NowMinute
    {
        get { return m_nowMinute; }
        set { m_nowMinute = value; }
    }

    public int NowSecond
    {
        get { return m_nowSecond; }
        set { m_nowSecond = value; }
    }

    public DateTime NowUpdateDataTime
    {
        get { return m_nowUpdateDataTime; }
        set
        {
            m_nowYear = value.Year;
            m_nowMonth = value.Month;
            m_nowDay = value.Day;
            m_nowHour = value.Hour;
            m_nowMinute = value.Minute;
            m_nowSecond = value.Second;
            m_nowUpdateDataTime = value;
        }
    }

    public DateTime LastSaveAdsDataTime
    {
        get { return m_lastSaveAdsDataTime; }
        set { m_lastSaveAdsDataTime = value; }
    }

    public DateTime LastSaveGoldRewardAdsDataTime
    {
        get { return m_lastSaveGoldRewardAdsDataTime; }
        set { m_lastSaveGoldRewardAdsDataTime = value; }
    }

    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (m_checkAdsTimeState)
        {
            UpdateAdsTime();
        }
    }

    /// <summary> 1초마다 현재 시간을 갱신한다. </summary>
    public void UpdateAdsTime()
    {
        m_fNowElapseTime += Time.deltaTime;
        // Subtracting one instead of zeroing keeps the leftover fraction; at most one second is
        // added per frame, so a 2.5-second frame adds one second now and carries 1.5 into the
        // following frames to catch up.
        if (m_fNowElapseTime >= 1f)
        {
            m_fNowElapseTime -= 1f;
            NowUpdateDataTime = NowUpdateDataTime.AddSeconds(1d);
        }

        // Rebuilt every frame without zero padding, so a month of 3 becomes "3" rather than "03";
        // the int.Parse calls in the parsers accept either form.
        NowUpdateTime = string.Concat(new object[] { NowYear, ";", NowMonth, ";", NowDay, ";", NowHour, ";", NowMinute, ";", NowSecond });
    }

    public void Initialize()
    {
        Debug.LogWarning("Initialize::CAdvertisingTimeManager");
        // Ticking is switched off here and switched back on inside SetLastSaveTime, after the
        // clock has been seeded.
        m_checkAdsTimeState = false;
        m_rewardGetTime = 20;
        SetLastSaveTime();
    }

    /// <summary> 현재 시간과 마지막 광고 시청 시간을 설정한다. </summary>
    public void SetLastSaveTime()
    {
        // Seeds the clock from local device time in the field order the parsers expect; the string
        // is split into the int fields, and those are combined into NowUpdateDataTime.
        NowUpdateTime = DateTime.Now.ToString("yyyy;MM;dd;HH;mm;ss");
        m_checkAdsTimeState = true;
        SetNowTime(NowUpdateTime);
        NowUpdateDataTime = new DateTime(NowYear, NowMonth, NowDay, NowHour, NowMinute, NowSecond);

        Debug.Log("-------------------> GoldRewardLastSaveTime : " + GoldRewardLastSaveTime);

        // An empty registry value means no claim has been saved. The fallback is one hour before
        // now, which already exceeds the 20-minute wait, so CheckAdsRewardTime returns true at
        // once; this fallback stays in memory until SaveAdsRewardTime writes a value.
        LastSaveTime = CRegistManager.Get.LoadReg_String(CRegistManager.E_RegID.eAdsShowLastSaveTime);
        if (LastSaveTime == string.Empty)
        {
            DateTime lastTime = new DateTime(NowYear, NowMonth, NowDay, NowHour, NowMinute, NowSecond);
            lastTime = lastTime.AddHours(-1d);
            LastSaveAdsDataTime = lastTime;
            LastSaveTime = string.Concat(new object[] { lastTime.Year, ";", lastTime.Month, ";", lastTime.Day, ";", lastTime.Hour, ";", lastTime.Minute, ";", lastTime.Second });
        }
        else
        {
            SetLastTime(LastSaveTime);
        }

        GoldRewardLastSaveTime = CRegistManager.Get.LoadReg_String(CRegistManager.E_RegID.eGoldRewardAdsShowLastSaveTime);

        Debug.Log("-------------------> GoldRewardLastSaveTime : " + GoldRewardLastSaveTime);

        // Same one-hour-back fallback for the gold reward, so its check also passes immediately.
        if (GoldRewardLastSaveTime == string.Empty)
        {
            DateTime goldLastTime = new DateTime(NowYear, NowMonth, NowDay, NowHour, NowMinute, NowSecond);
            goldLastTime = goldLastTime.AddHours(-1d);
            LastSaveGoldRewardAdsDataTime = goldLastTime;
            GoldRewardLastSaveTime = string.Concat(new object[] { goldLastTime.Year, ";", goldLastTime.Month, ";", goldLastTime.Day, ";", goldLastTime.Hour, ";", goldLastTime.Minute, ";", goldLastTime.Second });
        }
        else
        {
            SetGoldRewardLastTime(GoldRewardLastSaveTime);
        }
    }

    public void SetNowTime(string strTime)
    {
        // Regex.Split on a literal semicolon; the string needs at least six numeric fields, or the
        // indexing or int.Parse throws.
        string[] parts = Regex.Split(strTime, ";");
        NowYear = int.Parse(parts[0]);
        NowMonth = int.Parse(parts[1]);
        NowDay = int.Parse(parts[2]);
        NowHour = int.Parse(parts[3]);
        NowMinute = int.Parse(parts[4]);
        NowSecond = int.Parse(parts[5]);
    }

    public void SetLastTime(string strTime)
    {
        // Expects the six-field form saved by SaveAdsRewardTime or built in SetLastSaveTime; an
        // out-of-range field makes the DateTime constructor throw.
        string[] parts = Regex.Split(strTime, ";");
        int year = int.Parse(parts[0]);
        int month = int.Parse(parts[1]);
        int day = int.Parse(parts[2]);
        int hour = int.Parse(parts[3]);
        int minute = int.Parse(parts[4]);
        int second = int.Parse(parts[5]);
        LastSaveAdsDataTime = new DateTime(year, month, day, hour, minute, second);
    }

    public void SetGoldRewardLastTime(string strTime)
    {
        string[] parts = Regex.Split(strTime, ";");
        int year = int.Parse(parts[0]);
        int month = int.Parse(parts[1]);
        int day = int.Parse(parts[2]);
        int hour = int.Parse(parts[3]);
        int minute = int.Parse(parts[4]);
        int second = int.Parse(parts[5]);
        LastSaveGoldRewardAdsDataTime = new DateTime(year, month, day, hour, minute, second);
    }

    /// <summary> 광고 보상을 받을 수 있는 시간인지 체크 </summary>
    public bool CheckAdsRewardTime()
    {
        bool bResult = false;
        // With the 20-minute wait, a last claim at 10:00:00 and a clock at 10:19:59 give about
        // 19.98 minutes, which is false; at 10:20:00 the span is exactly 20, which is true. A
        // last-claim time later than the clock gives a negative span and false.
        if ((NowUpdateDataTime - LastSaveAdsDataTime).TotalMinutes >= m_rewardGetTime)
        {
            bResult = true;
        }
        return bResult;
    }

    public void SaveAdsRewardTime()
    {
        // Stores the current clock string, zero-padded if no frame has ticked yet and unpadded
        // afterwards, and moves the in-memory time so the next check counts from now.
        CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eAdsShowLastSaveTime, NowUpdateTime);
        LastSaveAdsDataTime = NowUpdateDataTime;
    }

    /// <summary> 골드 보상 광고를 받을 수 있는 시간인지 체크 </summary>
    public bool CheckGoldRewardAdsRewardTime()
    {
        bool bResult = false;
        // Uses the same m_rewardGetTime wait as the general reward, but against its own last-claim
        // time.
        if ((NowUpdateDataTime - LastSaveGoldRewardAdsDataTime).TotalMinutes >= m_rewardGetTime)
        {
            bResult = true;
        }
        return bResult;
    }

    public void SaveGoldRewardAdsRewardTime()
    {
        CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eGoldRewardAdsShowLastSaveTime, NowUpdateTime);
        LastSaveGoldRewardAdsDataTime = NowUpdateDataTime;
    }
}
