/*
 * Presents one tutorial step at a time from a DTutorialGroupData record. SetTutorialGroupData
 * resets the popup through Initialize, which hides every panel, move block and explanation block
 * and clears the label, then stores the step and runs StartTutorialProgress. That sets the
 * dialogue text and activates the panel for the step's type: a rotated move panel placed on a
 * 9-column grid, a plain explanation, a placed button-click marker, or an image with one
 * explanation block. A complete step goes straight on to CTutorialManager. The click handlers
 * ignore multi-touch; next and OK also need active gameplay before they hide the panels and
 * request the next step, while skip ends the tutorial state.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public sealed class CUITutorialPopup : CUIBase
{
    /// <summary>
    /// Holds the step currently shown. It is null after Initialize until SetTutorialGroupData
    /// stores a step, and every setter and click handler reads it.
    /// </summary>
    [SerializeField]
    private DTutorialGroupData m_nowTutorialGroupData;

    /// <summary>
    /// Panels indexed by tutorial type: 0 move, 1 explanation, 2 button click, 3 image. The code
    /// indexes the array directly, so its order must match these numbers.
    /// </summary>
    [SerializeField]
    private GameObject[] m_tutorialTypeManager;

    /// <summary>
    /// Index 6 is activated for every move step, and the match type selects index 0, 1, 2, 4 or 5.
    /// The array therefore needs at least seven entries.
    /// </summary>
    [SerializeField]
    private GameObject[] m_moveBlockObject;

    /// <summary>
    /// Blocks 0 to 8, selected by GeneralTypeCode in SetExplantionBlockObject.
    /// </summary>
    [SerializeField]
    private GameObject[] m_ExplantionBlockObject;

    [SerializeField]
    private UILabel m_labelExplantion;

    /// <summary>
    /// Euler angles used for left, down, right and up moves, at indices 0 to 3.
    /// </summary>
    [SerializeField]
    private Vector3[] m_vecBlockRotation;

    /// <summary>
    /// Local distance between neighbouring grid cells. SetPositionBlockObject uses it to turn a
    /// cell index into a position.
    /// </summary>
    [SerializeField]
    private int m_blockLength;

    void Awake()
    {
    }
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Initializes the tutorial popup.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Initialize()");
        InitializeText();

        // The field stays null until SetTutorialGroupData assigns the new step. Until then the
        // click handlers only log an error.
        m_nowTutorialGroupData = null;
        AllActiveTutorialTypeManager(false);
        AllActiveMoveBlockObject(false);
        AllActiveExplantionBlockObject(false);
    }

    /// <summary>
    /// Initializes the text.
    /// </summary>
    private void InitializeText()
    {
        m_labelExplantion.text = string.Empty;
    }

    /// <summary>
    /// Alls the active tutorial type manager.
    /// </summary>
    /// <param name="bCheck">If set to <c>true</c> b check.</param>
    public void AllActiveTutorialTypeManager(bool bCheck)
    {
        for (int i = 0; i < m_tutorialTypeManager.Length; ++i)
        {
            NGUITools.SetActive(m_tutorialTypeManager[i], bCheck);
        }
    }

    /// <summary>
    /// Alls the active move block object.
    /// </summary>
    /// <param name="bCheck">If set to <c>true</c> b check.</param>
    public void AllActiveMoveBlockObject(bool bCheck)
    {
        for (int i = 0; i < m_moveBlockObject.Length; ++i)
        {
            NGUITools.SetActive(m_moveBlockObject[i], bCheck);
        }
    }

    /// <summary>
    /// Alls the active explantion block object.
    /// </summary>
    /// <param name="bCheck">If set to <c>true</c> b check.</param>
    public void AllActiveExplantionBlockObject(bool bCheck)
    {
        for (int i = 0; i < m_ExplantionBlockObject.Length; ++i)
        {
            NGUITools.SetActive(m_ExplantionBlockObject[i], bCheck);
        }
    }

    /// <summary>
    /// Sets the tutorial group data.
    /// </summary>
    /// <param name="nowTutorialGroupData">Now tutorial group data.</param>
    public void SetTutorialGroupData(DTutorialGroupData nowTutorialGroupData)
    {
        // Resetting first hides whatever the previous step switched on and clears the label,
        // before the new step activates its own objects.
        Initialize();
        m_nowTutorialGroupData = nowTutorialGroupData;
        if (m_nowTutorialGroupData != null)
        {
            StartTutorialProgress();
        }
        else
        {
            // With null input the popup stays blank after the reset.
            Debug.LogError("m_nowTutorialGroupData == null");
        }
    }

    /// <summary>
    /// Starts the tutorial progress.
    /// </summary>
    public void StartTutorialProgress()
    {
        // Explanation blocks are left as they are here; for image steps, SetExplantionBlockObject
        // clears them itself.
        AllActiveTutorialTypeManager(false);
        AllActiveMoveBlockObject(false);

        if (m_nowTutorialGroupData != null)
        {
            Debug.Log("m_nowTutorialGroupData.TutorialType : " + m_nowTutorialGroupData.TutorialType);
            SetTutorialExplantion();

            // An eComplete step activates no panel and asks the manager for the next step at once.
            // A type with no case here shows only the dialogue text.
            switch (m_nowTutorialGroupData.TutorialType)
            {
                case E_TutorialType.eMove:      
                    NGUITools.SetActive(m_tutorialTypeManager[0], true);
                    SetTutorialBlockObject();
                    break;
                case E_TutorialType.eExplantion:
                    NGUITools.SetActive(m_tutorialTypeManager[1], true);
                    break;
                case E_TutorialType.eButtonClick:
                    NGUITools.SetActive(m_tutorialTypeManager[2], true);
                    SetPositionBlockObject();
                    break;
                case E_TutorialType.eImage:
                    NGUITools.SetActive(m_tutorialTypeManager[3], true);
                    SetExplantionBlockObject();
                    break;
                case E_TutorialType.eComplete:
                    CTutorialManager.Get.SetNextTutorialProgress();
                    break;
            }
        }
        else
        {
            Debug.LogError("m_nowTutorialGroupData == null");
        }
    }

    /// <summary>
    /// Sets the tutorial explantion.
    /// </summary>
    public void SetTutorialExplantion() 
    {
        m_labelExplantion.text = string.Empty;
        // The label text is looked up by the step's dialogue code through CDataScriptManager.
        m_labelExplantion.text = CDataScriptManager.Get.GetText(m_nowTutorialGroupData.TutorialDialogueTextCode);
    }

    /// <summary>
    /// Sets the tutorial block object.
    /// </summary>
    public void SetTutorialBlockObject() 
    {
        AllActiveMoveBlockObject(false);
      
        // A match type without a case activates no shape, but object 6 is still shown below.
        switch (m_nowTutorialGroupData.MatchType)
        {
            case E_MatchType.eTwoLine:
                NGUITools.SetActive(m_moveBlockObject[0], true);
                break;
            case E_MatchType.eThreeLine:
                NGUITools.SetActive(m_moveBlockObject[1], true);
                break;
            case E_MatchType.eT_Line:
                NGUITools.SetActive(m_moveBlockObject[2], true);
                break;
            case E_MatchType.eFourLine:
                NGUITools.SetActive(m_moveBlockObject[4], true);
                break;
            case E_MatchType.eFiveLine:
                NGUITools.SetActive(m_moveBlockObject[5], true);
                break;
        }

        NGUITools.SetActive(m_moveBlockObject[6], true);    

        // Rotation and position are both applied to panel 0, the move panel.
        SetRotationBlockObject();
        SetPositionBlockObject();
    }

    /// <summary>
    /// Sets the rotation block object.
    /// </summary>
    public void SetRotationBlockObject() 
    {
        // For a direction without a case below, this relative rotation is what stays in place. For
        // the four listed directions, the absolute angle assignment replaces it.
        m_tutorialTypeManager[0].gameObject.transform.Rotate(m_vecBlockRotation[0]);
        Debug.Log("m_nowTutorialGroupData.MoveDirectType : " + m_nowTutorialGroupData.MoveDirectType);
        switch (m_nowTutorialGroupData.MoveDirectType)
        {
            case E_MoveDirectType.eLeft:
                m_tutorialTypeManager[0].gameObject.transform.localEulerAngles = m_vecBlockRotation[0];
                break;
            case E_MoveDirectType.eDown:
                m_tutorialTypeManager[0].gameObject.transform.localEulerAngles = m_vecBlockRotation[1];
                break;
            case E_MoveDirectType.eRight:
                m_tutorialTypeManager[0].gameObject.transform.localEulerAngles = m_vecBlockRotation[2];
                break;
            case E_MoveDirectType.eUp:
                m_tutorialTypeManager[0].gameObject.transform.localEulerAngles = m_vecBlockRotation[3];
                break;
        }
    }

    /// <summary>
    /// Sets the position block object.
    /// </summary>
    public void SetPositionBlockObject()
    {
        // Stays 0 for any type other than move or button click.
        int nIndex = 0;

        switch (m_nowTutorialGroupData.TutorialType)
        {
            case E_TutorialType.eMove:
                nIndex = m_nowTutorialGroupData.MoveIndex;
                break;
            case E_TutorialType.eButtonClick:
                nIndex = m_nowTutorialGroupData.TargetIndex;
                break;
        }

        // The index is read row-major on a 9-column grid and re-centred on cell 40. For example,
        // with m_blockLength 80, index 10 gives row 1 and column 1, so nX = -3 and nY = -3, and
        // the position is (-240, 240).
        int nRow = nIndex / 9;
        int nColumn = nIndex % 9;

        int nY = nRow - 4;
        int nX = nColumn - 4;

        int nNewX = nX * m_blockLength;          // Position X
        // Y is negated because row numbers grow downward while local Y grows upward.
        int nNewY = (nY *  -1) * m_blockLength;  // Position Y

        switch (m_nowTutorialGroupData.TutorialType)
        {
            case E_TutorialType.eMove:      
                m_tutorialTypeManager[0].gameObject.transform.localPosition = new Vector3(nNewX, nNewY, 0);
                break;
            case E_TutorialType.eButtonClick:
                // A negative TargetIndex gets no grid position; the marker goes to a fixed local
                // position instead.
                if (m_nowTutorialGroupData.TargetIndex >= 0 ) {
                    m_tutorialTypeManager[2].gameObject.transform.localPosition = new Vector3(nNewX, nNewY, 0);
                } else {
                    m_tutorialTypeManager[2].gameObject.transform.localPosition = new Vector3(276, 538, 0);
                }
                break;
        }
    }

    /// <summary>
    /// Sets the explantion block object.
    /// </summary>
    public void SetExplantionBlockObject() 
    {
        AllActiveExplantionBlockObject(false);

        // Codes 100101 through 100901 map in order to blocks 0 to 8. Any other code leaves every
        // block hidden.
        switch (m_nowTutorialGroupData.GeneralTypeCode)
        {
            case 100101:
                NGUITools.SetActive(m_ExplantionBlockObject[0], true);
                break;
            case 100201:
                NGUITools.SetActive(m_ExplantionBlockObject[1], true);
                break;
            case 100301:
                NGUITools.SetActive(m_ExplantionBlockObject[2], true);
                break;
            case 100401:
                NGUITools.SetActive(m_ExplantionBlockObject[3], true);
                break;
            case 100501:
                NGUITools.SetActive(m_ExplantionBlockObject[4], true);
                break;
            case 100601:
                NGUITools.SetActive(m_ExplantionBlockObject[5], true);
                break;
            case 100701:
                NGUITools.SetActive(m_ExplantionBlockObject[6], true);
                break;
            case 100801:
                NGUITools.SetActive(m_ExplantionBlockObject[7], true);
                break;
            case 100901:
                NGUITools.SetActive(m_ExplantionBlockObject[8], true);
                break;
        }
    }

    /// <summary>
    /// Raises the click next progress event.
    /// </summary>
    public void OnClickNextProgress()
    {
        Debug.Log("OnClickNextProgress()");

        // A press made with more than one finger down is ignored.
        if (Input.touchCount > 1)
        {
            return;
        }

        // The click does nothing while CMapInfoManager reports that gameplay is not active.
        if (!CMapInfoManager.Get.IsGamePlayAct)
        {
            return;
        }

        if (m_nowTutorialGroupData != null)
        {
            Debug.Log("m_nowTutorialGroupData.TutorialType : " + m_nowTutorialGroupData.TutorialType);
            // A move step has no case here, so this click leaves it showing.
            switch (m_nowTutorialGroupData.TutorialType)
            {
                case E_TutorialType.eButtonClick:
                case E_TutorialType.eExplantion:
                case E_TutorialType.eImage:
                    AllActiveTutorialTypeManager(false);
                    CTutorialManager.Get.SetNextTutorialProgress();
                    break;
                case E_TutorialType.eComplete:
                    // Completing the tutorial clears TutorialProgressState before the manager is
                    // asked for the next step.
                    CTutorialManager.Get.TutorialProgressState = false;
                    AllActiveTutorialTypeManager(false);
                    CTutorialManager.Get.SetNextTutorialProgress();
                    break;
            }
        }
        else
        {
            Debug.LogError("m_nowTutorialGroupData == null");
        }
    }

    /// <summary>
    /// Raises the click ok event.
    /// </summary>
    public void OnClickOK()
    {
        Debug.Log("OnClickOK()");

        if (Input.touchCount > 1)
        {
            return;
        }

        if (!CMapInfoManager.Get.IsGamePlayAct)
        {
            return;
        }

        if (m_nowTutorialGroupData != null)
        {
            Debug.Log("m_nowTutorialGroupData.TutorialType : " + m_nowTutorialGroupData.TutorialType);
            // Uses the same type rules as OnClickNextProgress, so either button advances a step
            // the same way.
            switch (m_nowTutorialGroupData.TutorialType)
            {
                case E_TutorialType.eButtonClick:
                case E_TutorialType.eExplantion:
                case E_TutorialType.eImage:
                    AllActiveTutorialTypeManager(false);
                    CTutorialManager.Get.SetNextTutorialProgress();
                    break;
                case E_TutorialType.eComplete:
                    CTutorialManager.Get.TutorialProgressState = false;
                    AllActiveTutorialTypeManager(false);
                    CTutorialManager.Get.SetNextTutorialProgress();
                    break;
            }
        }
        else
        {
            Debug.LogError("m_nowTutorialGroupData == null");
        }
    }

    /// <summary>
    /// Raises the click skip event.
    /// </summary>
    public void OnClickSkip()
    {
        Debug.Log("OnClickSkip()");

        if (Input.touchCount > 1)
        {
            return;
        }
        // Skip does not check for active gameplay or a current step. It clears the tutorial state
        // and leaves the current state with eNone.
        CTutorialManager.Get.TutorialProgressState = false;
        CStateManager.Get.OutState(E_PositionState.eNone);
    }
}
