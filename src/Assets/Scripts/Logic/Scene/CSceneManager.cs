using System.Collections.Generic;
using System;
using UnityEngine;
using System.Security;



/// <summary>
/// 장면전환 매니저.
/// </summary>
public class CSceneManager : MonoBehaviour
{
	#region Object

	/// <summary>
	/// GameObject 이름들
	/// </summary>
	public static class ObjectName
	{
		/// <summary>
		/// 소유자 이름
		/// </summary>
		public const string Owner = "SceneManager";
	}

    #endregion

    #region Member Variables

    /// <summary>
    /// 자신의 Transform.
    /// </summary>
    Transform cachedTransform;

	/// <summary>
	/// 현재 장면 스크립트.
	/// </summary>
	CSceneBase m_pCurrentScene;

	/// <summary>
	/// 새 장면 타입.
	/// </summary>
	E_SceneType m_eNewSceneType;

    /// <summary>
    /// 씬별 Ambient 라이트 정보.
    /// </summary>
    Dictionary<E_SceneType, Color> m_dicAmbientLightColors = new Dictionary<E_SceneType, Color>();
	#endregion

	#region Property

	/// <summary>
	/// 인스턴스
	/// </summary>
	public static CSceneManager Get
    {
        // The instance is held by CProjectManager rather than by a static field here.
        get { return CProjectManager.Get.SceneManager; }
    }

    /// <summary>
    /// 현재 장면.
    /// </summary>
    public CSceneBase CurrentScene { get { return m_pCurrentScene; } }

    /// <summary>
    /// 새로운 장면.
    /// </summary>
    public E_SceneType NewSceneType { get { return m_eNewSceneType; } }
    #endregion

    #region Function

    /// <summary>
    /// 처음 실행
    /// </summary>
    void Awake()
    {
        cachedTransform = transform;
    }

    /// <summary>
    /// 첫 갱신 전 초기 실행
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// 정리.
    /// </summary>
    public void Clear()
    {
        // Does nothing when no scene is loaded. Otherwise scene resources are destroyed and UI and
        // resources are cleared before the scene object itself is destroyed.
        if (m_pCurrentScene != null)
        {
            DestroyRes();   
            
            CUIManager.Get.ClearUI();
            
            CResourceManager.Get.Clear();
            
            Destroy(m_pCurrentScene.gameObject);
            m_pCurrentScene = null;
        }
    }

    /// <summary>
    /// 리소스 제거.
    /// </summary>
    void DestroyRes()
    {
        CResourceManager.Get.DestroyRes();
    }

    /// <summary>
    /// 장면로드.
    /// </summary>
    /// <param name="eSceneType">새 장면 타입.</param>
    /// <param name="nMapGeneralTypeCode">맵 코드.</param>
    public void LoadScene(E_SceneType eSceneType, int nMapGeneralTypeCode = 0)
    {
        Debug.LogWarning("-- LoadScene Start -- : nMapGeneralTypeCode= " + nMapGeneralTypeCode );
        // m_eNewSceneType still holds the scene being left, because it is reassigned only after
        // Clear. Leaving the in-game scene clears the map info.
        if(m_eNewSceneType == E_SceneType.eInGame)
        {
            CMapInfoManager.Get.Clear();
        }
        // 정리.
        Clear();

        // 새 장면 타입 설정.
        m_eNewSceneType = eSceneType;

        // Collection runs between tearing down the old scene and creating the new one.
        System.GC.Collect();

        //
        // 장면 추가.
        //
        m_pCurrentScene = CreateScene(eSceneType);
        // On failure m_pCurrentScene stays null, while m_eNewSceneType already holds the requested
        // type.
        if( m_pCurrentScene == null )
        {
            // 실패.
            return;
        }

        // 코드 설정 완료.
        if(nMapGeneralTypeCode != 0 )
        {
            m_pCurrentScene.MapGeneralTypeCode = nMapGeneralTypeCode;
        }
        
    }

    /// <summary>
    /// 장면 만들기.
    /// </summary>
    CSceneBase CreateScene( E_SceneType eSceneType )
    {
        CSceneBase pScene = null;

        switch (eSceneType)
        {
            case E_SceneType.eLogo:
                pScene = CSceneLogo.Create(cachedTransform);
                break;
            case E_SceneType.eLobby:
                pScene = CSceneLobby.Create(cachedTransform);
                break;
            case E_SceneType.eInGame:
                pScene = CSceneInGame.Create(cachedTransform);
                break;            
            // An unhandled scene type logs an error and returns null.
            default:
                Debug.LogError("CreateScene()::Error!");
                Debug.LogException(new ArgumentOutOfRangeException("잘못된 장면 타입! " + eSceneType.ToString()));
                break;
        }

        // 타입 설정.
        if (pScene != null)
        {
            pScene.SceneType = eSceneType;
        }
        return pScene;
    }

    /// <summary>
    /// 씬 Ambient 라이트 칼라 가져오기.
    /// </summary>
    public Color GetAmbientLightColor(E_SceneType eSceneType)
    {
        // Types with no registered color yield black instead of throwing.
        if (m_dicAmbientLightColors.ContainsKey(eSceneType) == false) { return Color.black; }

        return m_dicAmbientLightColors[eSceneType];
    }

    /// <summary>
    /// 씬 Ambient 라이트 칼라 셋팅.
    /// </summary>
    public void SetAmbientLightColor(E_SceneType eSceneType, Color color)
    {
        // 없는 경우.
        if (m_dicAmbientLightColors.ContainsKey(eSceneType) == false)
        {
            m_dicAmbientLightColors.Add(eSceneType, color);
        }
        // 있는 경우.
        else
        {
            m_dicAmbientLightColors[eSceneType] = color;
        }
    }

    /// <summary>
    /// Ambient 라이트 칼라 확인.
    /// </summary>
    public bool ExistAmbientLightColor(E_SceneType eSceneType)
    {
        return m_dicAmbientLightColors.ContainsKey(eSceneType);
    }

    /// <summary>
    /// 갱신 - 프레임당 한 번 실행
    /// </summary>
    void Update()
    {
    }
	#endregion

}

/// <summary>
/// 씬 상태.
/// </summary>
[Serializable]
public class CSceneState
{
    // 이전 상태.
    public E_PositionState m_eOldState;

    // 현재 상태.
    public E_PositionState m_eNowState;

    // 모든 상태.
    public List<E_PositionState> m_lstAllState = new List<E_PositionState>();

}
