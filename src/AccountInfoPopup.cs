/*
 * Shows an account summary popup. SetupDialog fills one text block with the transmigration count,
 * accumulated relic bonuses and gold percentages read from GameMgr. It then builds a flat list:
 * the resource indices of active costumes, followed by the fixed _itemIndices. It sizes a wrap
 * content grid to hold that list. OnInitializeItem is the wrap content callback that fills each
 * row from the list. Both back buttons hide the popup and reopen the option popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class AccountInfoPopup : Popup
{
	public UILabel _okBtLb;
	public UILabel _nameLb;
	public UILabel _descLb;
	public UILabel _couponBtLb;
	public GameObject _couponBt;
	public UIScrollView _scrollView;
	public UIWrapContent _uiWarp;
	public ItemIndex[] _itemIndices;

	private int _listCount;
	/// <summary>
	/// Columns per grid row. Both the row count in SetupDialog and the entry index in
	/// OnInitializeItem use it, so every row prefab must hold this many item slots for the indices
	/// to line up.
	/// </summary>
	private int _itemsPerRow = 5;

	/// <summary>
	/// Resource indices of active costumes. SetupDialog rebuilds it, and OnInitializeItem reads it
	/// as the first part of the combined list.
	/// </summary>
	private List<int> _costumeIds = new List<int>();

	private void Awake()
	{
	}

	public override void Show(PopupBtType dialogType, 
		int baseDepth, int popupIdx, int myPopupCnt, PopupData popupData, 
		Action<int, BtResultType, object> finishCb, Action<BtResultType, object> closeFinishCb)
	{
		base.Show(dialogType, baseDepth, popupIdx, myPopupCnt, popupData, finishCb, closeFinishCb);
	}

	protected override void SetupDialog()
	{
		base.SetupDialog();

		_nameLb.text = ResourceMgr.GetCapt("option_account_info");
		// For the Korean language the coupon button is hidden entirely instead of being given a
		// caption.
		if (DontDestroySingleton<GameMgr>.Instance.langType != LangType.Kr)
			_couponBtLb.text = ResourceMgr.GetCapt("option_coupon");
		else
			NGUITools.SetActiveSelf(_couponBt, false);

		var sb = new StringBuilder();
		// Each caption is a format string, and the pieces are appended with no separator, so any
		// line breaks between entries must come from the caption text itself.
		sb.Append(string.Format(ResourceMgr.GetCapt("transmigration_count"), DontDestroySingleton<GameMgr>.Instance.gameInfo.stageInfo.stageData._transmigrationCnt));

		var val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.AllStat);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_all_stat"), val));

		val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.HpStat);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_stat"), "Hp", val));


		val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.AtkStat);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_stat"), "Atk", val));

		val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.SpdStat);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_stat"), "Spd", val));

		val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.DefStat);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_stat"), "Def", val));

		val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.MdefStat);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_stat"), "Mdef", val));

		// Kill, touch and background gold each add the same transmigration gold percent on top of
		// their own source. Kill and touch gold take their base from relic accumulation, and
		// background gold takes it from the commander bonus.
		var enemyKillGold = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.EnemyKillGold) + DontDestroySingleton<GameMgr>.Instance.gameInfo.stageInfo.GetTransmigrationGoldPercent();
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_kill_gold"), enemyKillGold));

		var touchGold = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.TouchGold) + DontDestroySingleton<GameMgr>.Instance.gameInfo.stageInfo.GetTransmigrationGoldPercent();
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_touch_gold"), touchGold));

		var backgroundGold = DontDestroySingleton<GameMgr>.Instance.gameInfo.commanderInfo.GetGoldPercentValue(CommanderFunctionType.GoldBackground) + DontDestroySingleton<GameMgr>.Instance.gameInfo.stageInfo.GetTransmigrationGoldPercent();
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_back_gold"), backgroundGold));

		val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.GradeUpItem);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_grade_item"), val));

		var abilityUpItem = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.AbilityUpItem);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_ability_item"), abilityUpItem));

		val = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.GradeUpItemExplore);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_grade_item_explore"), val));

		abilityUpItem = DontDestroySingleton<GameMgr>.Instance.gameInfo.relicInfo.GetAccumValue(RelicType.AbilityUpItemExplore);
		sb.Append(string.Format(ResourceMgr.GetCapt("option_account_info_ability_item_explore"), abilityUpItem));

		_descLb.text = sb.ToString();

		// Cleared so that a repeated setup on the same instance does not append the costumes a
		// second time.
		_costumeIds.Clear();
		for (var i = 0; i < DontDestroySingleton<ResourceMgr>.Instance.costumeLoader._ids.Count; ++i)
		{
			var data = DontDestroySingleton<ResourceMgr>.Instance.costumeLoader.GetData(DontDestroySingleton<ResourceMgr>.Instance.costumeLoader._ids[i]);
			// Inactive costume entries are skipped. The value stored is the entry's _resIdx, not
			// the loader id it was looked up by.
			if (data._active == false) continue;
			_costumeIds.Add(data._resIdx);
		}
		// Costumes come first, then the fixed item indices. For example, 12 active costumes and 3
		// items give 15 entries, which fill exactly three rows.
		_listCount = _costumeIds.Count + _itemIndices.Length;

		// Rows are _itemsPerRow wide, and minIndex is negative because rows grow downward. For
		// example, 12 entries give rows 0 to -2, while 10 give rows 0 to -1.
		int lastRow = _listCount / _itemsPerRow;
		int remainder = _listCount % _itemsPerRow;
		if (remainder == 0)
			--lastRow;
		// The callback is set before sorting, so the rows refreshed by SortBasedOnScrollMovement
		// are filled through it.
		_uiWarp.onInitializeItem = OnInitializeItem;
		_uiWarp.minIndex = -lastRow;

		_uiWarp.SortBasedOnScrollMovement();
		_scrollView.ResetPosition();
	}

	public void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		// UIPrefabLoader. UIWarp에 부착되어 있으면 PrefabLoader 의 Awake가 OnInitializeItem 보다 늦게 호출된다.
		// 그러고 Start 는 Awake 보다 늦게 호출된다.
		UIPrefabLoader itemLoader = go.GetComponent<UIPrefabLoader>();
		// A loader with no items yet has its row slots created here, so the loop below has
		// something to fill.
		if (itemLoader._itemList.Count == 0)
			itemLoader.CreateItem();

		var costumeListSize = _costumeIds.Count;
		var itemListSize = _itemIndices.Length;
		for(int i = 0; i < itemLoader._itemList.Count; ++i)
		{
			var item = itemLoader._itemList[i].GetComponent<AccountInfoItemListUi>();
			// realIndex is zero or negative, so its absolute value is the row. For realIndex -2
			// and slot 3 the entry is 2*5+3 = 13. With 12 costumes, that entry reads
			// _itemIndices[1] and uses the item loader.
			int idx = Math.Abs(realIndex) * _itemsPerRow + i;
			if (idx < _listCount)
			{
				item.gameObject.SetActive(true);
				int id = 0;
				Res.LoaderType type = Res.LoaderType.kCostumeLoader;
				if (idx < costumeListSize)
				{
					id = _costumeIds[idx];
				}
				else
				{
					id = (int)_itemIndices[idx - costumeListSize];
					type = Res.LoaderType.kItemLoader;
				}

				item.SetInfo(type, id);
			}
			else
			{
				// Slots past the end of the list, which only occur on the last partial row, are
				// hidden.
				item.gameObject.SetActive(false);
			}
		}
	}

	#region OnClick
	public void OnClickCouponBt()
	{
		SoundMgr.PlayClickSound();
		DontDestroySingleton<GameMgr>.Instance.igawCtrl.ShowCoupon();
	}

	public void OnClickBackArrowBt()
	{
		SoundMgr.PlayClickSound();

		// Leaving account info returns to the option popup, both from this arrow and from the back
		// button below.
		ProcHide(BtResultType.kCancel);
		DontDestroySingleton<PopupManager>.Instance.ShowPopup(PopupType.OptionPopup, PopupBtType.kOk, null, null);
	}

	protected override void OnClickBackBt()
	{
		base.OnClickBackBt();
		ProcHide(BtResultType.kCancel);
		DontDestroySingleton<PopupManager>.Instance.ShowPopup(PopupType.OptionPopup, PopupBtType.kOk, null, null);
	}

	public override void Hide()
	{
		base.Hide();
	}
	#endregion
}
