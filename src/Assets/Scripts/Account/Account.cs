/*
 * Loads and saves the player's account, either as indented XML or as a BinaryFormatter stream, in
 * two files under Application.persistentDataPath. Both load methods follow the same path. If the
 * file is missing, they build a default account from the stage count and the item table, write it
 * at once so the next load finds a file, and return it. If the file exists, they deserialize the
 * whole Account. Both branches point CGameDataManager.Get.PlayerInfo at the account's
 * PlayerInfoData, so the manager and the returned account share one PlayerInfo object.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

namespace GameAccount.Data
{
    /// <summary>
    /// The attribute is what lets BinaryFormatter write this type in SaveGoogleData. XmlSerializer
    /// instead relies on the public parameterless constructor and the public settable
    /// PlayerInfoData property.
    /// </summary>
    [Serializable]
    public sealed class Account
    {
        private const string strSaveFileName = "MyAccountData.xml";
        private const string strSaveGoogleFileName = "TurtlePuzzleSaveData.dat";
        /// <summary>
        /// Exposed only through GameSaveFileName, with no extension. No method in this class reads
        /// or writes a file under this name.
        /// </summary>
        private const string strSaveDataFileName = "TurtlePuzzleSaveData";

        public Account()
        {
        }

        #region 구글 세이브 데이터
        
        /// <summary>
        /// Binary counterpart of MyAccountDataLoad. It takes the same missing-file path to a saved
        /// default, but reads SaveGooglePath with BinaryFormatter instead of XmlSerializer.
        /// </summary>
        public static Account GoogleAccountSaveDataLoad()
        {
            string path = SaveGooglePath;

            // On a first run the defaults are written before returning, so the next call takes the
            // deserialize branch instead of rebuilding defaults.
            if (File.Exists(path) == false)
            {
                Debug.Log("File.Exists(path) == false");
                Account tempAccount = GoogleSaveDefaultData();
                tempAccount.SaveGoogleData();

                return tempAccount;
            }

            BinaryFormatter formatter = new BinaryFormatter();
            using FileStream fs = new FileStream(path, FileMode.Open);   // closed even when the file does not read

            var account = formatter.Deserialize(fs) as Account;
            // PlayerInfo is a class here, since its fields are assigned through the property. The
            // manager therefore holds the same object that SaveGoogleData will serialize.
            CGameDataManager.Get.PlayerInfo = account.PlayerInfoData;

            fs.Close();

            return account;
        }
        #endregion

        /// <summary>
        /// 나의 계정 정보를 불러온다.
        /// </summary>
        public static Account MyAccountDataLoad()
        {
            string path = SavePath;
            Debug.Log("Account Load() path = " + path);

            if (File.Exists(path) == false)
            {
                Debug.Log("File.Exists(path) == false");
                // SaveDefaultData also assigns CGameDataManager.Get.PlayerInfo, so the manager is
                // filled on both branches of this method.
                Account tempAccount = SaveDefaultData();
                tempAccount.SaveData();

                return tempAccount;
            }

            using FileStream fs = new FileStream(path, FileMode.Open);   // both closed even when the file does not read
            using XmlReader xmlReader = XmlReader.Create(fs);
            // XmlSerializer maps public read/write members, so PlayerInfoData is the only Account
            // member that reaches the file. The constants are not instance data.
            XmlSerializer xs = new XmlSerializer(typeof(Account));
            
            //deserialize하면 account 필드를 채워줌
            var account = xs.Deserialize(xmlReader) as Account;

            CGameDataManager.Get.PlayerInfo = account.PlayerInfoData;

            xmlReader.Close();
            fs.Close();

            return account;
        }

        /// <summary>
        /// Rebuilt on every access, giving "&lt;persistentDataPath&gt;/MyAccountData.xml".
        /// </summary>
        private static string SavePath
        {
            get
            {
                return Application.persistentDataPath + "/" + strSaveFileName;
            }
        }

        private static string SaveGooglePath
        {
            get
            {
                return Application.persistentDataPath + "/" + strSaveGoogleFileName;
            }
        }

        #region 구글 세이브 데이터
        /// <summary>
        /// Builds a new account with 500 gold, zeroed progress and save date, one StageInfo per
        /// stage file and one zero-count ItemInfo per consumable item. Unlike SaveDefaultData, it
        /// also sets StageGrid to 0 and CompletionState to false explicitly.
        /// </summary>
        private static Account GoogleSaveDefaultData()
        {
            Debug.Log("*****************************************" + " GoogleSaveDefaultData()");
            Debug.Log("GoogleSaveDefaultData()");

            Account account = new Account();

            account.PlayerInfoData = new PlayerInfo();
            account.PlayerInfoData.Gold = 500;

            account.PlayerInfoData.CompletionStage = 0;//클리어한 스테이지 넘버
            account.PlayerInfoData.LastPlayStage = 0;//마지막으로 플레이한 스테이지 
            account.PlayerInfoData.LastSaveYears = 0;
            account.PlayerInfoData.LastSaveMons = 0;
            account.PlayerInfoData.LastSaveDays = 0;

            AdsRewardCountInfo tempAdsInfo = new AdsRewardCountInfo();
            tempAdsInfo.NowAdsRewardGrade = 1;
            tempAdsInfo.NowAdsRewardCount = 0;
            tempAdsInfo.eAdsGoldReceiptState = eAdsGoldReceiptState.eReceiptImpossible;

            Debug.Log("CMapInfoManager.Get.StageFileCount : " + CMapInfoManager.Get.StageFileCount);

            // Stage numbers are 1-based. With StageFileCount 3 the loop asks for quest data 1, 2
            // and 3 and appends three entries in that order, so GameStageInfo[i] belongs to stage
            // i + 1.
            for (int j = 0; j < CMapInfoManager.Get.StageFileCount; j++)
            {
                StageInfo tempPlayerStageInfo = new StageInfo();
                CQuestData questData = CMapInfoManager.Get.GetQuestData((j + 1));
                if (questData != null)
                {
                    tempPlayerStageInfo.StageNo = (j + 1);
                    tempPlayerStageInfo.StageGrid = 0;
                    tempPlayerStageInfo.CompletionState = false;
                }
                else
                {
                    // The entry is still added, with StageInfo's own defaults, so the list keeps
                    // one slot per stage file and index i still maps to stage i + 1.
                    Debug.LogError("questData == null");
                }
                account.PlayerInfoData.GameStageInfo.Add(tempPlayerStageInfo);
            }

            Dictionary<int, DItem> dicItemTable = CDataScriptManager.Get.ItemTable.GetDictionaryAllData();
            // Only rows whose ItemGroup is the consume group become inventory entries.
            // ConsumeItemInfo follows the dictionary's enumeration order.
            foreach (var item in dicItemTable.Values)
            {
                if (item.ItemGroup == (int)eItem.eItem_Consume)
                {
                    ItemInfo inventoryItem = new ItemInfo();
							

                    inventoryItem.GeneralTypeCode = item.GeneralTypeCode;
                    inventoryItem.ItemCount = 0;
                    inventoryItem.ItemGroup = (int)eItem.eItem_Consume;
                    inventoryItem.IconImageCode = item.IconImageCode;
                    account.PlayerInfoData.ConsumeItemInfo.Add(inventoryItem);
                }
            }


            CGameDataManager.Get.PlayerInfo = account.PlayerInfoData;

            return account;
        }
        #endregion

        /// <summary>
        /// Same defaults as GoogleSaveDefaultData, except that stage entries get only StageNo.
        /// StageGrid and CompletionState keep whatever StageInfo's constructor gives them.
        /// </summary>
        private static Account SaveDefaultData()
		{
            Debug.Log("*****************************************" + " SaveDefaultData()");
            Debug.Log("SaveDefaultData()");

			Account account = new Account();
            
            account.PlayerInfoData = new PlayerInfo();
            account.PlayerInfoData.Gold = 500;

            account.PlayerInfoData.CompletionStage = 0;//클리어한 스테이지 넘버
            account.PlayerInfoData.LastPlayStage = 0;//마지막으로 플레이한 스테이지 
            account.PlayerInfoData.LastSaveYears = 0;
            account.PlayerInfoData.LastSaveMons = 0;
            account.PlayerInfoData.LastSaveDays = 0;

            AdsRewardCountInfo tempAdsInfo = new AdsRewardCountInfo();
            tempAdsInfo.NowAdsRewardGrade = 1;
            tempAdsInfo.NowAdsRewardCount = 0;
            tempAdsInfo.eAdsGoldReceiptState = eAdsGoldReceiptState.eReceiptImpossible;

            Debug.Log("CMapInfoManager.Get.StageFileCount : " + CMapInfoManager.Get.StageFileCount);

            for (int j = 0; j < CMapInfoManager.Get.StageFileCount; j++)
            {
                StageInfo tempPlayerStageInfo = new StageInfo();
                CQuestData questData = CMapInfoManager.Get.GetQuestData((j+1));
                if (questData != null)
                {
                    tempPlayerStageInfo.StageNo = (j + 1);
                }
                else
                {
                    Debug.LogError("questData == null");
                }
                account.PlayerInfoData.GameStageInfo.Add(tempPlayerStageInfo);
            }

            Dictionary<int, DItem> dicItemTable = CDataScriptManager.Get.ItemTable.GetDictionaryAllData();
            foreach (var item in dicItemTable.Values)
            {
                if (item.ItemGroup == (int)eItem.eItem_Consume)
                {
                    ItemInfo inventoryItem = new ItemInfo();


                    inventoryItem.GeneralTypeCode = item.GeneralTypeCode;
                    inventoryItem.ItemCount = 0;
                    inventoryItem.ItemGroup = (int)eItem.eItem_Consume;
                    inventoryItem.IconImageCode = item.IconImageCode;
                    account.PlayerInfoData.ConsumeItemInfo.Add(inventoryItem);
                }
            }


            CGameDataManager.Get.PlayerInfo = account.PlayerInfoData;

			return account;
		}

        public string GameSaveFileName
        {
            get
            {
                return strSaveDataFileName;
            }
        }

        #region 구글 저장
        /// <summary>
        /// FileMode.Create truncates an existing file, so each call replaces the whole save.
        /// BinaryFormatter writes the full object graph reachable from this, so every type under
        /// PlayerInfo must also be [Serializable].
        /// </summary>
        public void SaveGoogleData()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            string path = SaveGooglePath;
            FileStream fs = new FileStream(path, FileMode.Create);

            formatter.Serialize(fs, this);

            fs.Close();
        }
        #endregion

        /// <summary>
        /// XmlTextWriter opened on a path creates or overwrites the file. The output is UTF-8 XML
        /// indented with four spaces per level.
        /// </summary>
        public void SaveData()
        {
            string path = SavePath;

            XmlSerializer xs = new XmlSerializer(typeof(Account));
            XmlTextWriter xw = new XmlTextWriter(path, Encoding.UTF8);

            // XML 문서화(Serialize)
            xw.Formatting = Formatting.Indented;
            xw.Indentation = 4;
            xw.IndentChar = ' ';

			// Serialize를 통해 변환작업 수행
            xs.Serialize(xw, this);
            xw.Close();

        }

        //원래 리드온리인데 세이브 하기 위해 퍼블릭으로 바꿈
        public PlayerInfo PlayerInfoData { get; set; }

    }
}
