/*
 * Floating score label that shows a point value, plays position and alpha tweens, and hands itself
 * back to CMapInfoManager.ReleaseScoreUI after a timer. SetGetPointInfo starts the timer together
 * with the tweens. Update counts elapsed time and releases the label once 3 seconds have passed,
 * then clears the flag so each show releases once. OnFinishMainTweenAlpha restarts the timer only
 * when it is not already running.
 */
using UnityEngine;

public sealed class CUIGetPoint : MonoBehaviour 
{
	[SerializeField] private UILabel			m_labelGetPoint =			null;
	[SerializeField] private TweenPosition		m_mainTweenPosition =		null;
	[SerializeField] private TweenAlpha			m_mainTweenAlpha =			null;

	[SerializeField] private ePointType         m_ePointType =	        ePointType.eNone;

	[SerializeField] private int 				m_getPointValue =			0;

	private int 								m_nPoint =					0;
	private bool								m_bRelease =				false;
	private float								m_fReleaseTick =			0.0f;

	void Awake()
	{

	}

	void Start()
	{

	}

	void Update()
	{
		if(m_bRelease)
		{
			m_fReleaseTick +=			Time.deltaTime;
			// At 60 fps this is about 180 frames after the label was shown.
			if(m_fReleaseTick >= 3.0f)
			{
				m_bRelease	=			false;
				m_fReleaseTick =		0.0f;

				CMapInfoManager.Get.ReleaseScoreUI(this);
			}
		}
	}

	public void Initialize()
	{
		InitializeText();
	}

	private void InitializeText()
	{
		m_labelGetPoint.text =	string.Empty;
	}

	public void SetGetPointInfo(int nScore, ePointType ePointType = global::ePointType.eNormalPoint)
	{
		m_bRelease		=		true;
		m_fReleaseTick	=		0.0f;

		Initialize();

		m_ePointType =			ePointType;
		m_nPoint = nScore;

		SetPointValue();

		m_mainTweenPosition.ResetToBeginning();
		m_mainTweenAlpha.ResetToBeginning();
		m_mainTweenPosition.Play();
		m_mainTweenAlpha.Play();
	}

	private void SetPointValue()
	{
		m_labelGetPoint.text =				string.Empty;

		int 							nPoint = m_nPoint;
		// Both listed point types, and any other type, show m_nPoint unchanged.
		switch(m_ePointType)
		{
		case ePointType.eNormalPoint:
			nPoint =					m_nPoint;
			break;
		case ePointType.eSpecialPoint:
			nPoint = m_nPoint;
			break;
		}
		m_labelGetPoint.text =			nPoint.ToString();
	}

	public void OnFinishMainTweenAlpha()
	{
        if (!m_bRelease)
        {
            m_bRelease = true;
            m_fReleaseTick = 0.0f;
        }
		
	}
}
