/*
 * Shows a waiting overlay whose loading image appears only after the overlay has been visible for
 * a short delay. SetVisible(true) records the waiting state in CGameDataManager and calls
 * Initialize, which hides the image, zeroes the timer, sets the limit and starts the check. Update
 * then adds frame time each frame and activates the image once the limit is reached.
 * SetVisible(false) stops the check and zeroes the timer.
 */
using UnityEngine;

public sealed class CUIWaiting : CUIBase {
    [SerializeField]
    public float m_nowImageDurationtime;
    [SerializeField]
    public float m_maxImageDurationtime;
    [SerializeField]
    private bool m_checkADLoading;
    [SerializeField]
    private GameObject m_loadingImage;

    void Awake() {

    }
    private void Start() {
        
    }
	
    // Update is called once per frame
    void Update() {
        if (m_checkADLoading)
        {
            m_nowImageDurationtime += Time.deltaTime;
            if (m_nowImageDurationtime >= m_maxImageDurationtime)
            {
                NGUITools.SetActive(m_loadingImage, true);
            }
        }
    }

    /// <summary>
    /// Initializes the CUIWaiting.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Initialize()");
        InitializeText();
        m_checkADLoading = true;
        m_nowImageDurationtime = 0.0f;
        // This overrides any inspector value, so the image appears about half a second after the
        // overlay opens.
        m_maxImageDurationtime = 0.5f;
        NGUITools.SetActive(m_loadingImage, false);
    }

    /// <summary>
    /// Initializes the text.
    /// </summary>
    private void InitializeText()
    {
    }

    /// <summary>
    /// Sets the visible.
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    public override void SetVisible(bool visible)
    {
        CGameDataManager.Get.CheckWaitingState = visible;
        base.SetVisible(visible);
        if (visible)
        {
            Initialize();
        }
        else
        {
            m_checkADLoading = false;
            m_nowImageDurationtime = 0.0f;
        }
    }
}
