/*
 * Stores and reads small values in PlayerPrefs, always as strings keyed by the name of an E_RegID
 * member. Scalars go through ToString and the matching Parse. Whole objects are flattened by
 * reflection into one ';'-separated string of their public fields, under a key that also carries
 * the type name and optionally a class enum. LoadReg_Class parses that string back into a
 * caller-supplied object. A missing key reads as 0, false or an empty string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;

public class CRegistManager : MonoBehaviour
{
	#region [#. Object Name]
	public static class ObjectName
	{
		public const string Owner = "RegistManager";
	}
	#endregion

	#region [#. Property]
	/// <summary>
	/// Keys come from member names, not numbers, so renaming a member leaves anything saved under
	/// the old name unreachable.
	/// </summary>
	public enum E_RegID
	{
		eNone = 1,

		eBGMSoundState, //Sound
		eEffectSound, //Sound
		eGoogleUserID,
        eAdsShowLastSaveTime,
        eGoogleLoginState,
        eGoldRewardAdsShowLastSaveTime,

        eBackButtonSaveTime,
    }

	public static CRegistManager Get
	{
		get 
		{
			return CProjectManager.Get.RegistManager;
		}
	}
	#endregion

	void Start ()
	{

    }

    #region [#. SaveReg]
    public  void SaveReg_Value(E_RegID eID  , int value)
	{
		 string strValue = value.ToString();

		 string strRegKeyID = eID.ToString();

        PlayerPrefs.SetString(strRegKeyID, strValue);
	}

	public  void SaveReg_Value(E_RegID eID , float value)
	{
		string strValue = value.ToString();
		
		string strRegKeyID = eID.ToString();

        PlayerPrefs.SetString(strRegKeyID, strValue);
	}

	public  void SaveReg_Value(E_RegID eID ,  string value)
	{
		 string strValue = value;

		 string strRegKeyID = eID.ToString();

        PlayerPrefs.SetString(strRegKeyID, strValue);
	}

	public  void SaveReg_Value(E_RegID eID , bool value)
	{
		string strValue = value.ToString();

		 string strRegKeyID = eID.ToString();

        PlayerPrefs.SetString(strRegKeyID, strValue);
	}

	/// <summary>
	/// Key example: eGoogleUserID with a value of a type named MyData in no namespace and eNone
	/// gives "eGoogleUserID_MyData"; any other class value appends "_" and its member name. Fields
	/// are written in GetFields order, separated by ';' with none after the last. An int[] field
	/// writes each element followed by ',', so int 3, int[] {1,2} and string "x" become "3;1,2,;x".
	/// </summary>
	public  void SaveReg_Class(E_RegID eID , object value, E_Class characterClassType = E_Class.eNone)
	{
		string strValue = string.Empty;

		string strSplitText = ";";

		string strTypeName = value.GetType().ToString();
		string strClassSplitName = characterClassType == E_Class.eNone ? string.Empty : "_" + characterClassType.ToString();

        string strKeyValue = eID.ToString() + "_" + strTypeName + strClassSplitName;

		int nCount = 0;
		int nFieldCount = 0;

		FieldInfo[] pInfo = value.GetType().GetFields();
		
		nFieldCount = pInfo.Length;
		
		// A type with no public fields only logs an error and saves nothing.
		if(nFieldCount == 0)
		{
			Debug.LogError("Class Field is Not");
			
			return;
		}
		
		foreach (FieldInfo pFieldInfo in pInfo) 
		{
			if(nCount + 1 == nFieldCount)
			{
				strSplitText = string.Empty;
			}

			switch(pFieldInfo.FieldType.ToString())
			{
				case "System.Int32[]":

				int[] pValue = (int[])pFieldInfo.GetValue(value);


				if(pValue != null)
				{
					for(int i=0; i<pValue.Length; i++)
					{
						strValue += pValue[i];

						if(i < pValue.Length)
						{
							strValue += ",";
						}
					}
				}

				strValue += strSplitText;

				nCount++;
				break;

				default:
				
				strValue += pFieldInfo.GetValue(value) + strSplitText;   // a null field is saved empty

				nCount++;
				break;
			}
		}

        PlayerPrefs.SetString(strKeyValue, strValue);
    }
    #endregion

    #region [#. Load]
    /// <summary>
    /// GetString returns an empty string for a missing key, so an unsaved ID reads as 0. A stored
    /// string that is not an integer makes int.Parse throw.
    /// </summary>
    public  int		 LoadReg_Int(E_RegID eID)
	{
		int nValue = 0;

		string strValue = string.Empty;

		strValue = PlayerPrefs.GetString(eID.ToString());

		if(strValue == string.Empty)
		{
			return nValue;
		}
		
		nValue = int.Parse(strValue);
		
		return nValue;
	}
	
	public  float	 LoadReg_Float(E_RegID eID)
	{
		float fValue = 0;
		
		string strValue = string.Empty;
		
		strValue = PlayerPrefs.GetString(eID.ToString());
		
		if(strValue == string.Empty)
		{
			return fValue;
		}
		
		fValue = float.Parse(strValue);
		
		return fValue;
	}

	public  string	 LoadReg_String(E_RegID eID)
	{
		string strValue = string.Empty;
		
		string strData = string.Empty;
		
		strData = PlayerPrefs.GetString(eID.ToString());
		
		if(strData == string.Empty)
		{
			return strValue;
		}
		
		strValue = strData;
		
		return strValue;
	}
	
	public  bool	 LoadReg_Bool(E_RegID eID)
	{
		bool bValue = false;
		
		string strValue = string.Empty;
		
		strValue = PlayerPrefs.GetString(eID.ToString());
		
		if(strValue == string.Empty)
		{
			return bValue;
		}
		
		// bool.Parse accepts the "True" or "False" that the bool overload of SaveReg_Value writes,
		// ignoring case.
		bValue = bool.Parse(strValue);
		
		return bValue;
	}

	/// <summary>
	/// Returns false and leaves the object unchanged when the key is missing or the segment count
	/// differs from the field count. Segments are matched to fields by position, so saving and
	/// loading rely on GetFields returning the fields in the same order.
	/// </summary>
	public  bool	 LoadReg_Class(E_RegID eID , object classObject, E_Class characterClassType = E_Class.eNone)
	{
		Debug.Log("eID : " + eID);
		
		string strValue = string.Empty;
		
		string strTypeName = classObject.GetType().ToString();
		string strClassSplitName = characterClassType == E_Class.eNone ? string.Empty : "_" + characterClassType.ToString();

        string strKeyValue = eID.ToString() + "_" + strTypeName + strClassSplitName;

		int nCount = 0;

		strValue = PlayerPrefs.GetString(strKeyValue);

		if(strValue == string.Empty)
		{
			return false;
		}
		
		string[] strParseList = strValue.Split(';');

		if(strParseList.Length < 1)
		{
			Debug.LogError("strParseList.Length == 0");
			return false;
		}

		FieldInfo[] pInfo = classObject.GetType().GetFields();
		
		if(pInfo.Length != strParseList.Length)
		{
			return false;
		}

		foreach (FieldInfo field in pInfo) 
		{
			object value;

			switch(field.FieldType.ToString())
			{
			case "System.Int32":
				value = int.Parse(strParseList[nCount]);
				break;
				
			case "System.Single":
				value = float.Parse(strParseList[nCount]);
				break;
				
			case "System.String":
				value = strParseList[nCount];
				break;
				
			case "System.Boolean":
				value = bool.Parse(strParseList[nCount]);
				break;

			case "System.Int32[]":

				string[] strSplitValue = strParseList[nCount].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);   // the save ends each value with ','

                // An empty segment gives an empty array, and an entry that fails TryParse becomes
                // 0.
                int[] aryValue = new int[strSplitValue.Length];

				for(int i=0; i<strSplitValue.Length; i++)
				{
					int.TryParse(strSplitValue[i] , out aryValue[i]);
				}
			
				value = aryValue;

				break;

			// Fields handled before the unsupported one have already been overwritten when this
			// returns false.
			default:
                    Debug.LogError("Error! - field.FieldType.ToString() : " + field.FieldType.ToString());
                    return false;
			}

			field.SetValue(classObject ,  value);

			nCount ++;
		}

		return true;
	}
	#endregion

	#region [#. Reg Delete]
	public  void DeleteReg(E_RegID eID)
	{
        PlayerPrefs.DeleteKey(eID.ToString());
    }

	/// <summary>
	/// Builds the same key as SaveReg_Class, so it needs the same object type and class value to
	/// hit the saved entry.
	/// </summary>
	public  void DeleteReg_Class(E_RegID eID , object classObject, E_Class characterClassType = E_Class.eNone)
	{
		 string strTypeName = classObject.GetType().ToString();
		 string strClassSplitName = characterClassType == E_Class.eNone ? string.Empty : "_" + characterClassType.ToString();

         string strKeyValue = eID.ToString() + "_" + strTypeName + strClassSplitName;

         PlayerPrefs.DeleteKey(strKeyValue);
	}

	/// <summary>
	/// Clears every PlayerPrefs key, including keys not written by this class.
	/// </summary>
	public  void DeleteAllReg()
	{
        PlayerPrefs.DeleteAll();
    }
	#endregion

    #region [#. Reg Check]
    /// <summary>
    /// Tests presence only: any stored string, including "False", returns true.
    /// </summary>
    public bool CheckReg_Bool(E_RegID eID)
    {
        bool bValue = false;

        string strValue = string.Empty;

        strValue = PlayerPrefs.GetString(eID.ToString());

        if (strValue == string.Empty)
        {
            bValue = false;
        }
        else
        {
            bValue = true;
        }

        return bValue;
    }
    #endregion

    void Update ()
	{
	
	}
}
