/*
 * Shows one consumable item slot: the count of the player's item at m_itemIndex and a fading alpha
 * tween while that item is armed for use. SetConsumeItemSlot resets the slot, applies the alarm
 * flag and reloads the count from player data. A tap toggles the armed state and writes the slot
 * index, or -1, into the in-game scene's ItemUseState. Before toggling, the parent manager's
 * StopConsumeItemTweenAlpha is called with this index. With no stock left, the tap opens the ads
 * popup instead.
 */
using UnityEngine;

public sealed class CUIConsumeItemSlot : MonoBehaviour
{
	[SerializeField] private CUIInGameManager			m_mainParent =				null;

	[SerializeField] private UILabel					m_labelConsumeItemCount =	null;
	[SerializeField] private UISprite					m_spriteSelect =			null;

	[SerializeField] private ItemInfo					m_itemInfo =				null;

	[SerializeField] private int						m_consumeItemCountValue =	0;

	[SerializeField] private TweenAlpha					m_tweenAlphaMain =			null;

	[SerializeField] public int							m_itemIndex = 				0;
	[SerializeField] public bool						m_checkConsumeItemAlarm =	false;

	void Awake()
	{

	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void Initialize()
	{
		Debug.Log("Initialize()");

		InitializeText();

		m_itemInfo =					null;

		m_consumeItemCountValue =		0;

		m_checkConsumeItemAlarm =		false;
	}

	private void InitializeText()
	{
		m_labelConsumeItemCount.text =	string.Empty;
	}

	public void ActiveConsumeItemTweenAlpha()
	{

	}

	public void SetConsumeItemSlot()
	{
		Debug.LogWarning("------------------> SetConsumeItemSlot()");

		// Initialize clears m_checkConsumeItemAlarm, so the alarm state applied next is always
		// off.
		Initialize();
		SetConsumeItemAlarmState(m_checkConsumeItemAlarm);
		SetConsumeItem();
	}

	public void SetConsumeItem()
	{
		m_labelConsumeItemCount.text =		string.Empty;

		m_itemInfo =	null;
		m_itemInfo =	CGameDataManager.Get.PlayerInfo.GetConsumeItemInfoByIndex(m_itemIndex);

		// When no item exists at this index the label stays empty and m_consumeItemCountValue
		// keeps its previous value.
		if(m_itemInfo != null)
		{
			m_consumeItemCountValue =		m_itemInfo.ItemCount;
			m_labelConsumeItemCount.text =	m_itemInfo.ItemCount.ToString();
		}
	}

	public void SetConsumeItemAlarmState(bool bCheck)
	{
		if(bCheck)
		{
			m_tweenAlphaMain.enabled =	bCheck;
			m_tweenAlphaMain.from =		1.0f;
			m_tweenAlphaMain.to =		0.5f;
			// ResetToBeginning after PlayForward makes the 1.0-to-0.5 fade start again from full
			// alpha each time the slot is armed.
			m_tweenAlphaMain.PlayForward();
			m_tweenAlphaMain.ResetToBeginning();
		}
		else
		{
			// Disabling the tween and pinning both ends to 1.0 leaves the slot opaque, and the
			// select sprite is reset to opaque white.
			m_tweenAlphaMain.enabled =	bCheck;
			m_tweenAlphaMain.from =		1.0f;
			m_tweenAlphaMain.to =		1.0f;
			m_spriteSelect.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}

	public void OnClickConsumeItem()
	{
		// Multi-touch taps are ignored, as are taps before the scene finishes processing, while
		// gameplay is inactive, or while a special animation plays.
		if (Input.touchCount > 1)
			return;

		if((CSceneManager.Get.CurrentScene as CSceneInGame).ProcessComplete ==false)
		{
			return;
		}

		if(CMapInfoManager.Get.IsGamePlayAct == false || CMapInfoManager.Get.m_bSpecialAnimationPlaying)
		{
			return;
		}

		Debug.Log("OnClickConsumeItem()");

		// The item is re-read from player data rather than taken from the cached m_itemInfo, so a
		// count changed elsewhere is seen here.
		ItemInfo			itemInfo =	CGameDataManager.Get.PlayerInfo.GetConsumeItemInfoByIndex(m_itemIndex);

		if(itemInfo == null)
		{
			Debug.LogError("pItemInfo == null");
			return;
		}


		// With stock, each tap flips the armed flag: off to on sets ItemUseState to this index,
		// and on to off sets it to -1.
		if(itemInfo.ItemCount > 0)
		{
			m_mainParent.StopConsumeItemTweenAlpha(m_itemIndex);

			m_checkConsumeItemAlarm = !m_checkConsumeItemAlarm;
			SetConsumeItemAlarmState(m_checkConsumeItemAlarm);
			if(m_checkConsumeItemAlarm)
			{
				(CSceneManager.Get.CurrentScene as CSceneInGame).ItemUseState =	m_itemIndex;
			}
			else
			{
				(CSceneManager.Get.CurrentScene as CSceneInGame).ItemUseState =	-1;
			}
		}
		else
		{
			m_mainParent.SetShowAdsPopup(m_itemIndex);
		}
	}
}
