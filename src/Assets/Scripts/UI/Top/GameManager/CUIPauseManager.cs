/*
 * Runs the pause screen's sound toggles, resume, quit and replay. SetVisible(true) calls
 * Initialize, which restarts the tween, applies the stored BGM and effect states to the buttons,
 * clears the click cooldown and shows the top banner ad. Each sound toggle flips the flag in
 * CGameDataManager and goes through SetSoundState, which updates the button sprite, the sound
 * manager and the registry. Quit and replay hide the banner and load another scene.
 */
using UnityEngine;

public sealed class CUIPauseManager : CUIBase 
{
	//---------------------------------------------------
	//SerializeField
	[SerializeField] private UIButton m_btnBGMSound;
	[SerializeField] private UIButton m_btnEffectSound;

	[SerializeField] private UIButton m_btnGameQuit;
	[SerializeField] private UIButton m_btnSuccession;

	[SerializeField] private TweenScale m_MainTweenScale;
	/// <summary>
	/// Seconds left before another sound toggle is accepted; Update counts it down to 0.
	/// </summary>
	private float m_fClickTimeTick;


	//-------------------------------------------------------
	//Method
	private void Awake() 
	{
	}


	private void Start()
	{
	}

	private void Update()
	{
		if ( m_fClickTimeTick > 0 )
		{
			m_fClickTimeTick -= Time.deltaTime;

			// Clamps to 0 so that the checks for a positive value read a finished cooldown as
			// exactly zero.
			if ( m_fClickTimeTick < 0 )
			{
				m_fClickTimeTick = 0;
			}
		}
	}

	//------------------------------------------------------------

	public void Initialize()
	{
		Debug.Log( "Initialize()" );

		InitializeText();

		m_MainTweenScale.PlayForward();
		m_MainTweenScale.ResetToBeginning();

		SetSoundState( E_SoundState.BGMSound, CGameDataManager.Get.BGMSoundState );
		SetSoundState( E_SoundState.FXSound, CGameDataManager.Get.EffectSoundState );

		m_fClickTimeTick = 0.0f;

		//상단 고정 광고가 보여지고 있을 것이다.

		CAdmobManager.Get.TopBannerShow();
	}	

	private void InitializeText()
	{
	}


	public override void SetVisible( bool visible )
	{
		base.SetVisible( visible );

		if ( visible )
		{
			Initialize();
		}
	}
		
	public void SetSoundState( E_SoundState soundState, bool checkSound )
	{
		switch ( soundState )
		{
			case E_SoundState.BGMSound:

				if ( checkSound == true )
				{
					// The button shows its hover sprite when the sound is on and its disabled
					// sprite when it is off.
					m_btnBGMSound.normalSprite = m_btnBGMSound.hoverSprite;
				}
				else
				{
					m_btnBGMSound.normalSprite = m_btnBGMSound.disabledSprite;
				}

				CSoundManager.Get.SetSwichBGM( checkSound );
				// Writes each change to the registry, including the calls from Initialize that
				// re-apply the stored state.
				CRegistManager.Get.SaveReg_Value( CRegistManager.E_RegID.eBGMSoundState, checkSound );
				break;

			case E_SoundState.FXSound:

				if ( checkSound == true )
				{
					m_btnEffectSound.normalSprite = m_btnEffectSound.hoverSprite;
				}
				else
				{
					m_btnEffectSound.normalSprite = m_btnEffectSound.disabledSprite;
				}

				CSoundManager.Get.SetSwichEffectSound( checkSound );
				CRegistManager.Get.SaveReg_Value( CRegistManager.E_RegID.eEffectSound, checkSound );
				break;

			default:
				break;
		}
	}

	//일시정지 상태에서 바로 재시작 할 수 있도록 연계..

	public void SetResultAdmobReward()
	{
		Debug.Log("CUIPauseManager::OnClickClose()");

		// Clears the ad close flag so that a later ad's close is detected afresh.
		CAdmobManager.Get.isRewardADShowClose = false;

		// This runs only while NetworkConnect is true, so it can turn the flag off but never on.
		if ( CGameDataManager.Get.NetworkConnect )
		{
			if ( Application.internetReachability == NetworkReachability.NotReachable )
			{
				CGameDataManager.Get.NetworkConnect = false;
			}
			else
			{
				CGameDataManager.Get.NetworkConnect = true;
			}
		}

		// Hides the banner, then reloads the in-game scene with a fixed stage argument.
		CAdmobManager.Get.TopBannerHide();

		//패각설정
		//새로 다시 LoadStage를 해주어야 한다.

		CSceneManager.Get.LoadScene( E_SceneType.eInGame, 201001 );
	}

	public void FaileAdmobReward()
	{
		Debug.Log( "CUIPauseManager::FaileAdmobReward()" );

		CAdmobManager.Get.isRewardADShowClose = false;
	}

	//----------------------------------------------------------
	//--Button

	public void OnClickBGMSound()
	{
		Debug.Log( "OnClickClose()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}

		// Enforces a 0.2 s cooldown shared by both sound buttons: a second tap within 0.2 s is
		// ignored.
		if ( m_fClickTimeTick > 0 )
		{
			return;
		}
		else
		{
			m_fClickTimeTick = 0.2f;
		}

		// The click sound is chosen from the state before the toggle.
		CSoundManager.Get.PlayUiButton( CGameDataManager.Get.BGMSoundState );

        CGameDataManager.Get.BGMSoundState = !CGameDataManager.Get.BGMSoundState;
		SetSoundState( E_SoundState.BGMSound, CGameDataManager.Get.BGMSoundState );
	}

	public void OnClickEffectSound()
	{
		Debug.Log( "OnClickEffectSound()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}

		if ( m_fClickTimeTick > 0 )
		{
			return;
		}
		else
		{
			m_fClickTimeTick = 0.2f;
		}

		CSoundManager.Get.PlayUiButton( CGameDataManager.Get.EffectSoundState );

        CGameDataManager.Get.EffectSoundState = !CGameDataManager.Get.EffectSoundState;
		SetSoundState( E_SoundState.FXSound, CGameDataManager.Get.EffectSoundState );
	}

	public void OnClickGameQuit()
	{
		Debug.Log( "OnClickGameQuit()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}

		CAdmobManager.Get.InterstitialShow();
        CAdmobManager.Get.TopBannerHide();

		// Clears the stored in-game state history before the lobby scene loads.
		CStateManager.Get.RemoveInGameBeforeState( E_PositionState.eNone );
		CSceneManager.Get.LoadScene( E_SceneType.eLobby, 101002 );
	}

	public void OnClickSuccession()
	{
		Debug.Log( "OnClickSuccession()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}
		
		CStateManager.Get.OutState( E_PositionState.eNone );
	}

	public void OnClickRePlay()
	{
		Debug.Log( "OnClickRePlay()" );

		if ( Input.touchCount > 1 )
		{
			return;
		}

		// Replay works only when LastSelectStage is within StageFileCount; otherwise the tap does
		// nothing.
		if ( CGameDataManager.Get.LastSelectStage <= CMapInfoManager.Get.StageFileCount )
		{
			if ( CGameDataManager.Get.NetworkConnect )
			{
				// The interstitial flag follows the network connection state before the scene
				// reloads.
				CAdmobManager.Get.m_checkShowInterstitialADState = true;
			}
			else
			{
				CAdmobManager.Get.m_checkShowInterstitialADState = false;
			}

			SetResultAdmobReward();
		}
	}
}
