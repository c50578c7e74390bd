/*
 * Shows the logo screen for a timed wait: Initialize, run each time the screen becomes visible,
 * starts a timer that Update advances per frame, and once it reaches m_maxCompanyWaitTime the game
 * moves to the lobby state and loads the lobby scene.
 */
using UnityEngine;

public class CUILogo : CUIBase
{
    [SerializeField]
    private bool            m_checkWaitState;
    [SerializeField]
    private float           m_nowCompanyWaitTime;
    [SerializeField]
    private float           m_maxCompanyWaitTime;
    
    [SerializeField]
    private bool            m_checkGoogleID;

    //===============================================================

	// Use this for initialization
	void Awake ()
    {
	
	}

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if(m_checkWaitState)
        {
            m_nowCompanyWaitTime += Time.deltaTime;

            // The wait flag and timer are cleared before switching, so the lobby load is requested
            // only once per showing.
            if(m_nowCompanyWaitTime >= m_maxCompanyWaitTime)
            {
                m_checkWaitState = false;
                m_nowCompanyWaitTime = 0.0f;

                SetLobbyScene();
            }
        }
	}

    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();
        m_checkWaitState = true;
        m_checkGoogleID = false;
    }

    private void InitializeText()
    {

    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        if (visible)
        {
            Initialize();
        }
    }

    public void SetLobbyScene()
    {
        Debug.LogWarning("SetLobbyScene()");

        CStateManager.Get.InState(E_PositionState.eLobby, E_PositionState.eNone, true);
        CSceneManager.Get.LoadScene(E_SceneType.eLobby, 101002);
    }

    public void OnFinishCompanyImage()
    {
        Debug.Log("OnFinishCompanyImage()");
    }
}
