/*
 * Popup offered when a consumable item runs out. It shows the item picked by the parent's
 * m_selectItemIndex with its gold price and reward count. The player can buy it with gold or, when
 * short of gold and online, watch an ad. Initialize must run before SetShowAdsPopupInfo, because
 * it loads the consumable item table that SetConsumeItemData searches. SetShowAdsPopupInfo hides
 * every button and icon, shows the icon for the slot index, looks up the item data and opens the
 * popup with a scale tween. The button handlers ignore multi-touch and forward ad and close
 * actions to the parent manager.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class CUIShowAdsPopup : MonoBehaviour
{
	[SerializeField] private CUIInGameManager  		m_mainParent =			null;

	[SerializeField] private GameObject				m_btnShowAds =			null;
	[SerializeField] private GameObject				m_btnBuyItem =			null;
	[SerializeField] private GameObject				[]m_consumeItem =		null;
	[SerializeField] private GameObject				m_adsLoadFaile =		null;

	[SerializeField] private UILabel				m_labelItemPrice =		null;
	[SerializeField] private UILabel				m_labelItemCount =		null;

	[SerializeField] private TweenScale				m_tweenScaleAdsPopup =	null;

	[SerializeField] private Dictionary<int, DConsumeItem> 	m_dicConsumeItemData =	null;

	[SerializeField] private DConsumeItem					m_consumeItemData =		null;

	void Awake()
	{

	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void ActiveShowAdsButton(bool bCheck)
	{
		// The button is first set to bCheck. When showing, it stays visible only while the network
		// flag is set, so passing true offline still hides it.
		NGUITools.SetActive(m_btnShowAds, bCheck);
		
		if(bCheck)
		{
			NGUITools.SetActive(m_btnShowAds, true);

			if(CGameDataManager.Get.NetworkConnect)
			{
				NGUITools.SetActive(m_btnShowAds, true);
			}
			else
			{
				NGUITools.SetActive(m_btnShowAds, false);
			}
		}
	}

	public void DeactivateAllAdsConsumeItem()
	{
		for(int i=0; i < m_consumeItem.Length; i++)
		{
			NGUITools.SetActive(m_consumeItem[i], false);
		}
	}

	public void ActiveAdsConsumeItem(int nIndex)
	{
		DeactivateAllAdsConsumeItem();

		// Only indices 0 to 2 light an icon; any other index leaves every icon hidden.
		if(nIndex ==0 || nIndex ==1 || nIndex ==2)
		{
			NGUITools.SetActive(m_consumeItem[nIndex], true);
		}
	}

	public void ActiveBuyItemButton(bool bCheck)
	{
		NGUITools.SetActive(m_btnBuyItem.gameObject, bCheck);
	}

	public void ActiveAdsLoadFail(bool bCheck)
	{
		NGUITools.SetActive(m_adsLoadFaile, bCheck);
	}

	public void Initialize()
	{
		Debug.Log("Initialize()");

		InitializeText();

		m_consumeItemData = null;

		ActiveAdsLoadFail(false);

		m_dicConsumeItemData =  CDataScriptManager.Get.ConsumeItemTable.GetDictionaryAllData();

		Debug.Log("m_dicConsumeItemData.Count : " +m_dicConsumeItemData.Count);
	}

	private void InitializeText()
	{
		m_labelItemPrice.text =	string.Empty;
		m_labelItemCount.text =	string.Empty;
	}

	public void SetShowAdsPopupInfo(int nIndex)
	{
		m_consumeItemData = null;
		DeactivateAllAdsConsumeItem();
		ActiveShowAdsButton(false);
		ActiveBuyItemButton(false);
		ActiveAdsLoadFail(false);

		ActiveAdsConsumeItem(nIndex);
		SetConsumeItemData();

		SetShowAdsTweenScale();
	}

	public void SetShowAdsTweenScale()
	{
		m_tweenScaleAdsPopup.enabled =			true;
		// The popup grows from zero to full scale each time it is opened.
		m_tweenScaleAdsPopup.from =				new Vector3(0.0f, 0.0f, 0.0f);
		m_tweenScaleAdsPopup.to =				new Vector3(1.0f, 1.0f, 1.0f);
		m_tweenScaleAdsPopup.PlayForward();
		m_tweenScaleAdsPopup.ResetToBeginning();
	}

	public void SetConsumeItemData()
	{
		Debug.Log("m_dicConsumeItemData.Count : " +m_dicConsumeItemData.Count);

		if(m_dicConsumeItemData.Count > 0)
		{
			// Linear scan for the first table row whose ItemNumber matches the parent's selected
			// index. m_consumeItemData was cleared by the caller, so no match leaves it null.
			foreach(DConsumeItem consumeItem	in		m_dicConsumeItemData.Values)
			{
				if(consumeItem.ItemNumber ==m_mainParent.m_selectItemIndex)
				{
					m_consumeItemData =	consumeItem;
					break;
				}
			}
		}

		// A match shows price and count and offers buying. The ads button stays hidden until a
		// purchase fails for lack of gold.
		if(m_consumeItemData !=null)
		{
			SetItemInfo();
			ActiveShowAdsButton(false);
			ActiveBuyItemButton(true);

		}
		else
		{
			Debug.LogError("m_consumeItemData == null");
		}
	}

	public void SetItemInfo()
	{
		m_labelItemPrice.text =	string.Empty;
		m_labelItemCount.text =	string.Empty;

		// Rewardvalue is shown as the gold price and RewardCount as the amount granted, for
		// example "300 G" and "X3".
		m_labelItemPrice.text =	string.Format("{0} G", m_consumeItemData.Rewardvalue);
		m_labelItemCount.text =	string.Format("X{0}", m_consumeItemData.RewardCount);
	}

	public bool CheckGetGold()
	{
		bool	bCheck =	false;

		// Gold equal to the price is enough.
		if(CGameDataManager.Get.PlayerInfo.Gold >= m_consumeItemData.Rewardvalue)
		{
			bCheck =	true;
		}

		return		bCheck;
	}

	public void OnClickClose()
	{
		Debug.Log("OnClickClose()");


		if (Input.touchCount > 1)
			return;

		m_mainParent.OnClickAdsCancel();
	}

	public void OnClickAdsShow()
	{
		Debug.Log("OnClickClose()");

		if (Input.touchCount > 1)
			return;
		
		// An ad is requested only while CGameDataManager reports a network connection.
		if(CGameDataManager.Get.NetworkConnect ==false)
		{
			return;
		}

		m_mainParent.OnClickAdsShow();
	}

	public void OnClickBuyItem()
	{
		Debug.Log("OnClickClose()");
		if (Input.touchCount > 1)
			return;

		// A purchase subtracts Rewardvalue gold, adds RewardCount to the player's item, saves the
		// account, refreshes the slots and closes the popup. For example, 500 gold buying a 300 G
		// pack of 3 leaves 200 gold and raises the count by 3.
		if(CheckGetGold())
		{
			ItemInfo itemInfo =  CGameDataManager.Get.PlayerInfo.GetConsumeItemInfoByIndex(m_consumeItemData.ItemNumber);

			if(itemInfo !=null)
			{
				CGameDataManager.Get.PlayerInfo.AddGold(-m_consumeItemData.Rewardvalue);
				itemInfo.ItemCount +=		m_consumeItemData.RewardCount;
				Debug.Log("itemInfo.ItemCount : " +itemInfo.ItemCount);

				CGameDataManager.Get.SaveAccountData();;

				m_mainParent.SetConsumeItemSlotInfo();
				m_mainParent.ActiveShowAdsPopup(false);
			}
			else
			{
				Debug.LogError("itemInfo == null");
			}
		}
		else
		{
			// Without enough gold, the popup offers an ad and hides the buy button when online.
			// Offline, the buy button stays shown and the ads button stays hidden.
			if(CGameDataManager.Get.NetworkConnect)
			{
				ActiveShowAdsButton(true);
				ActiveBuyItemButton(false);
			}
			else
			{;
				ActiveShowAdsButton(false);
			}
		}
	}
}
