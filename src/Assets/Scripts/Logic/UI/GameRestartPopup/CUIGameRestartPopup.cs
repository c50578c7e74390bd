/*
 * Popup whose single button hides it and reloads the logo scene; showing it runs only the empty
 * text setup.
 */
using UnityEngine;

public sealed class CUIGameRestartPopup : CUIBase
{
   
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

    public void OnClickGameRestart()
    {
        Debug.Log("OnClickGameRestart()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // The popup hides itself before LoadScene so it is not left visible over the logo scene.
        SetVisible(false);
        CSceneManager.Get.LoadScene(E_SceneType.eLogo, 101001);
    }
}
