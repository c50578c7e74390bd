/*
 * Loads assets through Resources.Load and caches them in a two-level table. The folder part of a
 * lowercased path picks a CResourceData, and the file name picks the asset inside it. GetResData
 * checks that cache first and falls back to LoadLocalResData, which loads and caches.
 * LoadGameData, LoadSoundClip and LoadTexture build on GetResData, and GetResPath builds asset
 * paths under Assets/LocalData by file type. DestroyRes empties the cache.
 */
using UnityEngine;
using System.Collections.Generic;


public class BundleSceneData
{
    public int        generalTypeCode;
    public string     bundlePath;
    public string     bundleName;
    public int        version;
}

/// <summary>
/// Holds one folder's cached assets keyed by lowercased file name. A name that is already present
/// keeps its first asset and only logs a warning.
/// </summary>
public sealed class CResourceData
{
	public Dictionary<string, Object> m_DicBundleMainData = new Dictionary<string, Object>();

	public void AddResData(string strResName, Object resData)
	{
		if (!m_DicBundleMainData.ContainsKey(strResName))
		{
			m_DicBundleMainData[strResName] = resData;
		}
		else
		{
			Debug.LogWarning("Already Exists ResData : " + strResName);
		}
	}

	public void ClearResData(string strResName)
	{
		m_DicBundleMainData.Remove(strResName);
	}

	public void ClearResDataAll()
	{
		m_DicBundleMainData.Clear();
	}

	public Object FindResData(string strResName)
	{
		if (m_DicBundleMainData.ContainsKey(strResName))
		{
			return m_DicBundleMainData[strResName];
		}

		return null;
	}
}

public class CResourceManager : MonoBehaviour
{
    #region [#. Object Name]
    public static class ObjectName
	{
		public const string Owner = "ResourceManager";
	}
	#endregion

	#region property

	string strAllPath;

	string[] strBundleTok = new string[] {";"};

	string[] strResTok	 = new string[]  {"ProjectData/","/"};

	bool bBundleListDownLoadState = false;

	public bool BundleScriptDownLoadState { get; set; }
		
	Color	m_LoadTextureColor 	= new Color(26.0f/255.0f, 255.0f/255.0f, 208.0f/255.0f);
	Color	m_LoadSoundColor	= new Color(251.0f/255.0f, 150.0f/255.0f, 22.0f/255.0f);
	Color	m_LoadResourcesColor= new Color(0f/255.0f, 73.0f/255.0f, 34.0f/255.0f);

	[SerializeField] int minPoolCount = 20;

	/// <summary>
	/// Maps the folder key from GetKeyValueFromDataPath to that folder's CResourceData.
	/// </summary>
	Dictionary<string, CResourceData> resTable = new Dictionary<string, CResourceData>();
    List<string> listKeyName = new List<string>();

    string[] strSoundFiles = { ".wav", ".ogg", ".mp3" };

#endregion

    #region [#. Property]
    public static CResourceManager Get
	{
		get 
		{
			return CProjectManager.Get.ResourceManager;
		}
	}

	public bool BundleListDownLoadState
	{
		get { return bBundleListDownLoadState; }
		set { bBundleListDownLoadState = value; }

	}
    #endregion

    void Start()
	{
    }


    #region [#. Setting]
	/// <summary>
	/// Creates the folder entry on first use, or replaces a null entry, before adding the asset.
	/// </summary>
	private void AddResData(string strPathKey, string strResName, Object ObjData)
	{
		if(!resTable.ContainsKey(strPathKey))
		{
			CResourceData resData = new CResourceData();
			resData.AddResData(strResName, ObjData);
			resTable[strPathKey] = resData;
		}
		else
		{
			CResourceData resData = resTable[strPathKey];

			if(resData == null)
			{
				resData = new CResourceData();
				resTable[strPathKey] = resData;
			}

			resData.AddResData(strResName, ObjData);
		}
	}
    
	public void Clear()
	{
		StopAllCoroutines();
	}
    #endregion

    

    /// <summary>
    /// Splits the lowercased path and drops its first segment. "UI/Popup/Button" gives key "popup"
    /// and value "button", and "A/B/C/D" gives key "b/c" and value "d". A path with no '/' gives an
    /// empty key, the whole name as value, and returns false. Paths that differ only in their first
    /// segment therefore share a cache entry.
    /// </summary>
    public bool GetKeyValueFromDataPath(string path, out string strKey, out string strValue)
	{
		strKey = null;
		strValue = null;
		bool bResult = false;

		string u_name = path.ToLower();
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

		var tokDat = u_name.Split(strResTok, System.StringSplitOptions.None);
		int nLastIndex = tokDat.Length - 1;
		strValue = tokDat[nLastIndex];

		if(tokDat.Length >= 2)
		{
			for(int i=1; i<nLastIndex; ++i)
			{
				strBuilder.Append(tokDat[i]);

				if(i < nLastIndex - 1)
				{
					strBuilder.Append("/");
				}
			}

			bResult = true;
		}
		

		strKey = strBuilder.ToString().ToLower();

		return bResult;
	}

	/// <summary>
	/// Only looks up and never loads; it returns null when the folder key or name is absent.
	/// </summary>
	private Object FindRes(string path)
	{
		string u_name = path.ToLower();

		string strKey = null;
		string strValue = null;
		
		Object resCacheData = null;

		GetKeyValueFromDataPath(u_name, out strKey, out strValue);

		if(resTable.ContainsKey(strKey))
		{
			CResourceData resData = resTable[strKey];
			resCacheData = resData.FindResData(strValue);
		}

		return resCacheData;
	}

	/// <summary>
	/// Prefab and Effect both map to .prefab, and types not listed return null. For Sound, the
	/// extensions are tried with File.Exists in the order .wav, .ogg, .mp3, and the first file that
	/// exists wins.
	/// </summary>
	public string GetResPath(string strResPath, eResFileType eFileType = eResFileType.Prefab)
	{
		string strPath = null;

		switch(eFileType)
		{
		case eResFileType.Prefab:
        case eResFileType.Effect:
            strPath = string.Format("Assets/LocalData/{0}.prefab", strResPath);
			break;

		case eResFileType.Text:
			strPath = string.Format("Assets/LocalData/{0}.txt", strResPath);
			break;
        case eResFileType.Texture:
            strPath = string.Format("Assets/LocalData/{0}.psd", strResPath);
            break;

		case eResFileType.Sound:

				for(int i=0; i<strSoundFiles.Length; i++)
				{
                    strPath = string.Format("Assets/LocalData/{0}{1}", strResPath, strSoundFiles[i]);

                    if (System.IO.File.Exists(strPath))
					{
						break;
					}
					strPath = null;   // none of the extensions is there
				}

            break;
		}

		return strPath;
	}

	/// <summary>
	/// Checks the cache first, then Resources.Load; a miss in both logs an error and returns null.
	/// </summary>
	public Object GetResData(string path, eResFileType eFileType = eResFileType.Prefab)
	{
		Object resRetData = null;
		
		resRetData = FindRes(path);

		if(resRetData == null)
		{
			resRetData = LoadLocalResData(path, eFileType);
		}

		if(resRetData == null)
		{
			Debug.LogError("Res Error : " + path);
		}
		
		return resRetData;
	}

	public GameObject LoadGameData(string path, Transform trParent = null)
	{
		GameObject GoRetData = null;
		
		GoRetData    = GetResData(path) as GameObject;
		
		if(GoRetData == null )
		{
			return null;
		}
		
		// Instantiate appends "(Clone)" to the name, so the prefab's name is restored. The local
		// transform is copied after parenting because assigning a parent keeps the world pose,
		// which changes the local values.
		GameObject pObj = Object.Instantiate(GoRetData);
		
		if(trParent != null)
		{
			pObj.transform.parent = trParent;
		}
		
		pObj.name = GoRetData.name;
		
		pObj.transform.localPosition = GoRetData.transform.localPosition;
		pObj.transform.localRotation = GoRetData.transform.localRotation;
		pObj.transform.localScale	 = GoRetData.transform.localScale;
		
		pObj.layer = GoRetData.layer;
		
		return pObj;
	}

	public AudioClip LoadSoundClip(string path)
	{
		return GetResData(path, eResFileType.Sound) as AudioClip;
	}

	public Texture LoadTexture(string path)
	{
		return GetResData(path, eResFileType.Texture) as Texture;
	}

	/// <summary>
	/// Unlike GetResData, this always calls Resources.Load without checking the cache. Loading a
	/// path that is already cached logs the duplicate warning and keeps the earlier asset.
	/// </summary>
	public Object LoadCacheResData(string path)
	{
		Object resRetData = null;
		
		string strPathKey = null;
		string  strResName = null;
		
		GetKeyValueFromDataPath(path, out strPathKey, out strResName);
		
		if(resRetData == null)
		{
			resRetData = Resources.Load(path);
		}
		
		if(resRetData != null)
		{
			AddResData(strPathKey, strResName, resRetData);
		}
		
		if(resRetData == null)
		{
			Debug.LogError("LoadCacheResData Fail : " + path);
		}
		
		return resRetData;
	}

	/// <summary>
	/// Loads with the path as given but caches under the lowercased key and name, which is how
	/// FindRes looks assets up later.
	/// </summary>
	public Object LoadLocalResData(string path, eResFileType eFileType = eResFileType.Prefab)
	{
		Object resRetData = null;
		
		if(resRetData == null)
		{
			resRetData = Resources.Load(path);
		}
		
		if(resRetData != null)
		{
			string strPathKey = null;
            string strResName = null;

            GetKeyValueFromDataPath(path, out strPathKey, out strResName);
            
			AddResData(strPathKey, strResName, resRetData);
		}
		
		return resRetData;
	}

	/// <summary>
	/// Not cached: the atlas prefab is loaded on every call. A load exception is only logged, and a
	/// missing prefab or component yields null.
	/// </summary>
	public UIAtlas GetAtlas(string strPath)
	{
		GameObject pObj = null;

		try
		{
			pObj = Resources.Load(strPath) as GameObject;
		}

		catch(System.Exception e)
		{
			Debug.Log("e : " + e);

			Debug.Log("e.Message : " + e.Message);
		}

		if(pObj != null)
		{
			return pObj.GetComponent<UIAtlas>();
		}
		
		return null;
	}


	#region [#. Destroy]
	/// <summary>
	/// Drops every cached reference. Clear, by contrast, only stops coroutines and leaves this
	/// table untouched.
	/// </summary>
	public void DestroyRes()
	{
		resTable.Clear();
	}
	#endregion
}
