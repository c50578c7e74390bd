/*
 * Records when the game went to the background, as a "yyyy;MM;dd;HH;mm;ss" string stored through
 * CRegistManager, and later reports whether ten minutes have passed since then.
 * CheckBackDelayMinute calls CheckSaveBackTimeState, which loads that string and parses it into
 * NowUpdateDataTime; that setter also splits it into the NowBack* ints. It then formats and
 * reparses the current local time into m_backUpdateDataTime and subtracts. SaveBackButtonTime has
 * to have run first, or the check returns false.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public sealed class CGameBackTime : MonoBehaviour
{
    /// <summary>
    /// Backs NowBackUpdateTime. It holds whichever time string was last written by
    /// SaveBackButtonTime or loaded by CheckSaveBackTimeState.
    /// </summary>
    public string m_strBackUpdateNowTime;
    int m_nowBackYear;
    int m_nowBackMonth;
    int m_nowBackDay;
    int m_nowBackHour;
    int m_nowBackMinute;
    int m_nowBackSecond;

    float m_fNowElapseTime;

    /// <summary>
    /// The stored (earlier) moment, set through NowUpdateDataTime.
    /// </summary>
    DateTime m_nowUpdateDataTime;
    /// <summary>
    /// The current moment, set by SetBackTime during CheckBackDelayMinute.
    /// </summary>
    DateTime m_backUpdateDataTime;

    public string NowBackUpdateTime
    {
        get
        {
            return m_strBackUpdateNowTime;
        }
        set
        {
            m_strBackUpdateNowTime = value;
        }
    }

    public int NowBackYear
    {
        get
        {
            return m_nowBackYear;
        }
        set
        {
            m_nowBackYear = value;
        }
    }

    public int NowBackMonth
    {
        get
        {
            return m_nowBackMonth;
        }
        set
        {
            m_nowBackMonth = value;
        }
    }

    public int NowBackDay
    {
        get
        {
            return m_nowBackDay;
        }
        set
        {
            m_nowBackDay = value;
        }
    }

    public int NowBackHour
    {
        get
        {
            return m_nowBackHour;
        }
        set
        {
            m_nowBackHour = value;
        }
    }

    public int NowBackMinute
    {
        get
        {
            return m_nowBackMinute;
        }
        set
        {
            m_nowBackMinute = value;
        }
    }

    public int NowBackSecond
    {
        get
        {
            return m_nowBackSecond;
        }
        set
        {
            m_nowBackSecond = value;
        }
    }

    public DateTime NowUpdateDataTime
    {
        get
        {
            return m_nowUpdateDataTime;
        }
        // Keeps the six int fields in step with the DateTime. Setting those ints through their own
        // properties does not change m_nowUpdateDataTime.
        set
        {
            m_nowBackYear = value.Year;
            m_nowBackMonth = value.Month;
            m_nowBackDay = value.Day;
            m_nowBackHour = value.Hour;
            m_nowBackMinute = value.Minute;
            m_nowBackSecond = value.Second;
            m_nowUpdateDataTime = value;
        }
    }

    void Awake()
    {

    }
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    #region -외부 함수-
    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();
    }
    #endregion

    void InitializeText()
    {

    }

    /// <summary>
    /// 마지막으로 플레이한 팜버전 초기화 시간을 읽어옴
    /// string형식 =time // 년;월;일;시;분;초
    /// </summary>
    /// <param name="strTime"></param>
    public void SetNowTime(string strTime)
    {
        // Needs at least six ';'-separated integers, in the layout SaveBackButtonTime writes.
        // Fewer fields throw IndexOutOfRangeException, non-numeric fields throw FormatException,
        // and an impossible date throws from the DateTime constructor.
        string[] strLoadData = Regex.Split(strTime, ";");

        int nY = int.Parse(strLoadData[0]);
        int nM = int.Parse(strLoadData[1]);
        int nD = int.Parse(strLoadData[2]);
        int nH = int.Parse(strLoadData[3]);
        int nMin = int.Parse(strLoadData[4]);
        int nS = int.Parse(strLoadData[5]);

        NowUpdateDataTime = new DateTime(nY, nM, nD, nH, nMin, nS);

        Debug.Log("NowUpdateDataTime : " + NowUpdateDataTime);
    }

    /// <summary>
    /// 마지막으로 플레이한 팜버전 초기화 시간을 읽어옴
    /// string형식 =time // 년;월;일;시;분;초
    /// </summary>
    /// <param name="strTime"></param>
    public void SetBackTime(string strTime)
    {
        // Same parsing as SetNowTime, but the result goes only to m_backUpdateDataTime, so the
        // NowBack* ints are left alone.
        string[] strLoadData = Regex.Split(strTime, ";");

        int nY = int.Parse(strLoadData[0]);
        int nM = int.Parse(strLoadData[1]);
        int nD = int.Parse(strLoadData[2]);
        int nH = int.Parse(strLoadData[3]);
        int nMin = int.Parse(strLoadData[4]);
        int nS = int.Parse(strLoadData[5]);

        m_backUpdateDataTime = new DateTime(nY, nM, nD, nH, nMin, nS);

        Debug.Log("m_backUpdateDataTime : " + m_backUpdateDataTime);
    }

    /// <summary>
    /// 게임이 백그라운드로 넘어갔을때 
    /// 을 저장한다.
    /// </summary>
    public void SaveBackButtonTime()
    {
        Debug.Log("SaveBackButtonTime()");

        // The format keeps whole seconds only, in local time.
        NowBackUpdateTime = System.DateTime.Now.ToString("yyyy;MM;dd;HH;mm;ss");
        Debug.Log("NowBackUpdateTime : " + NowBackUpdateTime);

        //저장 
        CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eBackButtonSaveTime, NowBackUpdateTime);
    }

    /// <summary>
    /// 저장된 시간이 있는가
    /// </summary>
    /// <returns></returns>
    public bool CheckSaveBackTimeState()
    {
        bool bState = false;

        //로드 
        NowBackUpdateTime = CRegistManager.Get.LoadReg_String(CRegistManager.E_RegID.eBackButtonSaveTime);
        Debug.Log("NowBackUpdateTime : " + NowBackUpdateTime);

        // An empty stored string means nothing was saved, and no parse is attempted.
        if (NowBackUpdateTime == string.Empty || NowBackUpdateTime == string.Empty)
        {
            bState = false;
        }
        else
        {
            // A successful check also refreshes NowUpdateDataTime from the stored string.
            SetNowTime(NowBackUpdateTime);
            bState = true;
        }

        return bState;
    }

    /// <summary>
    /// 10분 지났는가?
    /// </summary>
    /// <returns></returns>
    public bool CheckBackDelayMinute()
    {
        //현재 시간을 구해서 벡업한 시간에서 10분이 넘었다면, 
        Debug.Log("CheckBackDelayMinute()");
        bool bState = false;

        if(CheckSaveBackTimeState() == false)
        {
            return bState;
        }

        //현재 시간을 갱신해서 경과 시간을 따진다.
        string strBackUpdateTime = System.DateTime.Now.ToString("yyyy;MM;dd;HH;mm;ss");
        Debug.Log("strBackUpdateTime : " + strBackUpdateTime);

        SetBackTime(strBackUpdateTime);

        // For example, stored 12:00:00 and now 12:09:59 gives 9.98 minutes and returns false,
        // while 12:10:00 gives exactly 10 and returns true. A clock that moved backwards gives a
        // negative span and returns false.
        TimeSpan days = m_backUpdateDataTime - NowUpdateDataTime;
        Debug.Log("days.TotalMinutes : " + days.TotalMinutes);
        if (days.TotalMinutes >= 10)
        {
            Debug.Log("true");
            bState = true;
        }

        return bState;
    }
}
