// 인게임 점수 : 총점, 마지막에 더한 점수, 연쇄(콤보) 단계
public class CScoreInfo
{
    // 보석 하나의 기본 점수 (연쇄 단계마다 배가)
    private const int JEWEL_SCORE = 20;

    private int m_nTotalScore = 0;
    private int m_nNowScore = 0;
    /// <summary>
    /// Combo step, raised by AddLevel and zeroed by ResetLevel and InitScoreInfo; every score is
    /// multiplied by it plus one.
    /// </summary>
    private int m_nLevel = 0;

    // 더하면 NowScore 가 더한 만큼이 된다
    public int TotalScore
    {
        get { return m_nTotalScore; }
        set
        {
            // Example: total 100 set to 160 gives NowScore 60; setting a lower total gives a
            // negative NowScore.
            m_nNowScore = value - m_nTotalScore;
            m_nTotalScore = value;
        }
    }

    public int NowScore
    {
        get { return m_nNowScore; }
    }

    public void InitScoreInfo()
    {
        m_nTotalScore = 0;
        m_nNowScore = 0;
        m_nLevel = 0;
    }

    public void AddLevel()
    {
        m_nLevel++;
    }

    public void ResetLevel()
    {
        m_nLevel = 0;
    }

    public bool IsCombo()
    {
        return m_nLevel > 0;
    }

    public int GetScoreForLevel()
    {
        // Level 0 gives 20 per jewel, level 2 gives 60.
        return JEWEL_SCORE * (m_nLevel + 1);
    }

    // 특수 모양 보너스
    public int GetSpecialScore(E_JewelSuccessType eSuccessType)
    {
        int nScore = 0;
        switch (eSuccessType)
        {
            case E_JewelSuccessType.eLine3Length: nScore = 60; break;
            case E_JewelSuccessType.eLine4Length: nScore = 100; break;
            case E_JewelSuccessType.eBox2x2: nScore = 100; break;
            case E_JewelSuccessType.eDoubleLine3Length: nScore = 150; break;
            case E_JewelSuccessType.eLine5Length: nScore = 200; break;
            case E_JewelSuccessType.eNormalBomb: nScore = JEWEL_SCORE; break;
        }
        // Example: eLine4Length at level 1 gives 100 * 2 = 200; eNone and unlisted types give 0.
        return nScore * (m_nLevel + 1);
    }
}
