/*
 * Owns the NGUI UI units, each identified by a string key from the UI data table and cached in
 * m_DicActivatedUIUnits. GenerateUIUnit returns a cached live unit or builds one through
 * CreateUIUnit. CreateUIUnit loads the prefab, parents it, resets its transform, registers it and
 * leaves it hidden. Visibility, removal and fades all go through the same dictionary. Entries
 * whose Unity object was destroyed elsewhere compare equal to null and are purged or rebuilt when
 * met. Start also derives the UI root's height ratios against the screen and the saved height
 * setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class CUIManager : MonoBehaviour {

    public static class ObjectName {
        public const string Owner = "UIManager";
        public const string UIRoot = "UI Root";
    }

    #region Singleton
    /// <summary>
    /// Provides no instance of its own; it returns the one held by CProjectManager.
    /// </summary>
    public static CUIManager Get
    {
        get
        {
            return CProjectManager.Get.UIManager;
        }
    }

    #endregion

    public enum eAttachType
    {
        Normal,
        ComboEffect,
    }

    public UIRoot uiRoot;
    public Camera m_pUiCamera = null;
    public GameObject mainUIs;

    public List<Transform> m_lstShowTransform = new List<Transform>();

    public UIPanel m_pPanelComboEffects;

    private float screenResolutionRatio;
    /// <summary>
    /// Each read of this property also writes a log line.
    /// </summary>
    public float ScreenResolutionRatio { get { Debug.Log("screenResolutionRatio = " + screenResolutionRatio); return screenResolutionRatio; } }

    private float screenResolutionRateUnity;
    public float ScreenResolutionRatioUnity { get { return screenResolutionRateUnity; } }

    public float UIRootHeight
    {
        get
        {
            return uiRoot.activeHeight;
        }
    }

    public float m_fUIRootScale = 1;

    private Dictionary<string, CUIBase> m_DicActivatedUIUnits = new Dictionary<string, CUIBase>();

    private CParallelTaskManager m_pTasks;

    public string[] m_strColorList;

    void Awake()
    {
        foreach(Transform pTransform in m_lstShowTransform)
        {
            pTransform.gameObject.SetActive(true);
        }
        // Only the x component of the root's scale is kept.
        m_fUIRootScale = uiRoot.transform.localScale.x;
        Debug.LogWarning("m_fUIRootScale = " + m_fUIRootScale);
    }

    // Use this for initialization
    void Start () {
        SetupUIRoot();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// If uiRoot is unassigned and no child named "UI Root" exists, it returns early and both
    /// ratios stay 0.
    /// </summary>
    void SetupUIRoot()
    {
        if (uiRoot == null)
        {
            Transform uiRootObject = transform.Find(ObjectName.UIRoot);
            if (uiRootObject != null)
            {
                uiRoot = uiRootObject.GetComponent<UIRoot>();
            }
            else
            {
                Debug.LogError("GUI root not found. ");
                return;
            }
        }
        
        // Example: an active height of 720 on a 1080-pixel screen gives 0.667; against a saved
        // height of 1440 the second ratio is 0.5.
        screenResolutionRateUnity = (float)uiRoot.activeHeight / (float)Screen.height;
        screenResolutionRatio = (float)uiRoot.activeHeight / (float)CProjectSettingManager.Get.LastHeight;
        Debug.LogError("screenResolutionRateUnity = " + screenResolutionRateUnity);
        Debug.LogError("screenResolutionRatio = " + screenResolutionRatio);
    }

    /// <summary>
    /// Returns null when the key is not in the UI table or the prefab has no CUIBase; only units
    /// that pass both checks are registered.
    /// </summary>
    CUIBase CreateUIUnit(string key, eAttachType attachType, Transform parent)
    {
        DUI tableData = CDataScriptManager.Get.UITable.GetData(key);
        if (tableData == null)
        {
            Debug.LogError("CreateUIUnit()::key =  " + key);
            return null;
        }
        string filePath = "ProjectData/UI/" + tableData.ResourcePath;
        GameObject obj = CResourceManager.Get.LoadGameData(filePath);

        // The attach type picks the default container, and a non-null parent passed in replaces it
        // below.
        switch (attachType)
        {
            case eAttachType.Normal:
                obj.transform.parent = mainUIs.transform;
                break;
            case eAttachType.ComboEffect:
                obj.transform.parent = m_pPanelComboEffects.transform;
                break;
        }

        if(parent != null)
        {
            obj.transform.parent = parent;
        }
        // Resets the local transform so the unit sits at its parent's origin with unit scale, and
        // copies mainUIs' layer so it is on the same layer.
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.layer = mainUIs.layer;

        CUIBase pBase = obj.GetComponent<CUIBase>();
        if(pBase == null ) 
        {
            Debug.LogError("EodUIBase not found, UI Name = " + key);
            return null;
        }
        pBase.Data = tableData;
        // Dictionary.Add throws on a duplicate key, so callers must make sure the key is absent,
        // as GenerateUIUnit does.
        m_DicActivatedUIUnits.Add(key, pBase);
        
        // New units always start hidden; callers show them explicitly.
        pBase.SetVisible(false);
        
        return pBase;    
    }

    public CUIBase GetUIUnit(string key)
    {
        CUIBase pBase = null;
        if (!m_DicActivatedUIUnits.TryGetValue(key, out pBase))
        {
            return null;
        }

        return pBase;
    }

    /// <summary>
    /// Unlike CreateUIUnit, this returns the resource from GetResData as it is, without parenting,
    /// transform reset or registration.
    /// </summary>
    public GameObject CreateSubUI(string key)
    {
        DUI tableData = CDataScriptManager.Get.UITable.GetData(key);

        GameObject pResource = null;

        string filePath = "ProjectData/UI/" + tableData.ResourcePath;
        pResource = CResourceManager.Get.GetResData(filePath) as GameObject;

        if (pResource == null)
            Debug.LogError("pObj == null");

        return pResource;
    }

    public void CreateWaitingUI(bool showLoadingUI = true, bool showBlock = true)
    {
        Debug.Log("CreateWaitingUI()");
        CUIWaiting pUIWaiting = Get.GenerateUIUnit(EDataScriptUI.UIWaiting)as CUIWaiting;
        if (pUIWaiting != null)
        {
            pUIWaiting.SetVisible(true);
        }
    }

    /// <summary>
    /// Only hides the waiting UI; it is neither created here nor destroyed.
    /// </summary>
    public void RemoveWaitingUI()
    {
        CUIWaiting pUIWaiting = Get.GetUIUnit(EDataScriptUI.UIWaiting) as CUIWaiting;
        if (pUIWaiting != null)
        {
            pUIWaiting.SetVisible(false);
        }
    }

    public bool ExistUIUnit(string key)
    {
        return m_DicActivatedUIUnits.ContainsKey(key);
    }

    public CUIBase GenerateUIUnit(string key, Transform parent = null)
    {
        return GenerateUIUnit(key, eAttachType.Normal, parent);
    }

    /// <summary>
    /// Exceptions are logged and swallowed, so callers get null when creation threw and must check
    /// the result.
    /// </summary>
    public CUIBase GenerateUIUnit(string key, eAttachType attachType, Transform parent = null)
    {
        CUIBase pBase = null;

        try
        {
            if (!m_DicActivatedUIUnits.TryGetValue(key, out pBase))
            {
                pBase = CreateUIUnit(key, attachType, parent);
            }
            else if (pBase == null)
            {
                m_DicActivatedUIUnits.Remove(key);
                pBase = CreateUIUnit(key, attachType, parent);
            }
        }
        catch (Exception e)
        {
            Debug.Log("e : " + e);
            Debug.Log("e.Message : " + e.Message);
        }

        return pBase;
    }

    /// <summary>
    /// Keys are gathered first because removing from a Dictionary while enumerating it throws.
    /// Units flagged IsDontDestroy survive.
    /// </summary>
    public void ClearUI()
    {
        List<string> removeKeys = new List<string>();
        foreach (KeyValuePair<string, CUIBase> pair in m_DicActivatedUIUnits)
        {
            CUIBase pUI = pair.Value;
            if(pUI.IsDontDestroy)
                continue;

            removeKeys.Add(pair.Key);
        }

        foreach(string key in removeKeys)
        {
            if (m_DicActivatedUIUnits[key] != null)
            {
                GameObject pGameObject = m_DicActivatedUIUnits[key].gameObject;                
                // Destroy is deferred to the end of the frame, unlike RemoveUI, which uses
                // DestroyImmediate.
                GameObject.Destroy(pGameObject);
            }
            m_DicActivatedUIUnits.Remove(key);
        }

        removeKeys.Clear();
    }

    public void RemoveUI(string key)
    {
        CUIBase pBase = null;
        if (!m_DicActivatedUIUnits.TryGetValue(key, out pBase))
        {
            return;
        }

        {
            if (m_DicActivatedUIUnits[key] != null)
            {
                GameObject pGameObject = m_DicActivatedUIUnits[key].gameObject;
                GameObject.DestroyImmediate(pGameObject);
                Debug.Log("RemoveUI()::key = " + key);
            }
            m_DicActivatedUIUnits.Remove(key);
            Debug.Log("key = " + key);
        }
        
        // Also sweeps out other entries whose objects were destroyed outside this manager.
        if(m_DicActivatedUIUnits.ContainsValue(null))
        {
            List<string> removeKeys = new List<string>();
            foreach (KeyValuePair<string, CUIBase> pair in m_DicActivatedUIUnits)
            {
                if (pair.Value == null)
                {
                    removeKeys.Add(pair.Key);
                }
            }
            foreach (string pKey in removeKeys)
            {
                m_DicActivatedUIUnits.Remove(pKey);
            }
        }

    }

    public bool GetVisible(string key)
    {
        CUIBase pBase = null;
        if (!m_DicActivatedUIUnits.TryGetValue(key, out pBase))
        {
            return false;
        }

        return pBase.Visible;
    }

    /// <summary>
    /// A live unit is toggled. A registered but destroyed unit is only purged, not rebuilt, even
    /// when showing. An unregistered key is created and shown only when visible is true.
    /// </summary>
    public void SetVisible(string key, bool visible)
    {
        if (m_DicActivatedUIUnits.ContainsKey(key))
        {
            if(m_DicActivatedUIUnits[key] != null)
            {
                Debug.Log("m_DicActivatedUIUnits[key] == null :: " + visible);
                m_DicActivatedUIUnits[key].SetVisible(visible);
            }
            else
            {
                Debug.Log("RemoveUI :: " + key);
                RemoveUI(key);
            }

        }
        else
        {
            // CreateUIUnit
            if (visible)
            {
                Debug.Log("GenerateUIUnit :: " + key);
                CUIBase pBase = GenerateUIUnit(key);
                if (pBase != null) pBase.SetVisible(visible);
            }
        }
    }

    public IEnumerator FadeOut(float duration)
    {
        m_pTasks = new CParallelTaskManager();

        // The values are copied to a list first so the fade runs over a fixed set even if units
        // are added or removed meanwhile. Units flagged IsDontDestroy are included here but
        // skipped by FadeIn.
        List<CUIBase> guiList = m_DicActivatedUIUnits.Values.ToList<CUIBase>();
        guiList.ForEach(delegate (CUIBase eachUI)
        {
            m_pTasks.Add(eachUI.FadeOut(duration));
        });


        // All unit fades run in parallel, and the caller resumes when the parallel task manager
        // finishes.
        yield return StartCoroutine(m_pTasks.Run());
    }

    public IEnumerator FadeIn(float duration)
    {
        m_pTasks = new CParallelTaskManager();

        List<CUIBase> guiList = m_DicActivatedUIUnits.Values.ToList<CUIBase>();
        guiList.ForEach(delegate (CUIBase eachUI)
        {
            if (eachUI.IsDontDestroy)
                return;

            m_pTasks.Add(eachUI.FadeIn(duration));
        });
        

        yield return StartCoroutine(m_pTasks.Run());
    }

    public string GetColorToString(int nIndex)
    {
        // The index is not range-checked; an out-of-range value throws IndexOutOfRangeException.
        return m_strColorList[nIndex];
    }

    /// <summary>
    /// Casts a ray from the UI camera through the mouse position up to 10000 units, hitting only
    /// colliders on the "NGUI" layer. For example, if that layer is 8 the mask is 1 &lt;&lt; 8 =
    /// 256.
    /// </summary>
    public bool IsUIPicking()
    {
        Ray ray = m_pUiCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        int layerMask = 1 << LayerMask.NameToLayer("NGUI");
        if ( Physics.Raycast(ray, out hit, 10000, layerMask) )
        {
            return true;
        }

        return false;
    }

    public UIAtlas GetAtlas( string strPath )
    {
        GameObject pObj = null;
        // The path is relative to a Resources folder; a missing asset or one that is not a
        // GameObject yields null.
        pObj = Resources.Load( strPath ) as GameObject;

        if (pObj != null)
        {
           return pObj.GetComponent<UIAtlas>();
        }

        return null;
    }

    public void SetNextScene()
    {
        // Invoke finds the method by its name string, so renaming LoadInGameScene breaks this call
        // without a compile error.
        Invoke("LoadInGameScene", 0.0f); 
    }

    public void LoadInGameScene()
    {
        // All sound is stopped before the scene change is requested.
        CSoundManager.Get.StopAllSound();
        CSceneManager.Get.LoadScene(E_SceneType.eInGame, 201001);
    }

}
