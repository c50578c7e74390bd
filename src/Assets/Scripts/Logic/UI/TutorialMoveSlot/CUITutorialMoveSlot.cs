/*
 * Slot component whose SetTutorialMoveSlotInfo runs only the log and the empty text setup; its
 * close handler ignores multi-touch and otherwise just logs.
 */
using UnityEngine;

public sealed class CUITutorialMoveSlot : MonoBehaviour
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

    public void SetTutorialMoveSlotInfo()
    {
        Initialize();
    }

    public void OnClickClose()
    {
        Debug.Log("OnClickClose()");

        if (Input.touchCount > 1)
        {
            return;
        }
    }
}
