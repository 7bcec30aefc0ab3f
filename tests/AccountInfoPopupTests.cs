/*
 * Tests the account info popup. Each test loads the main scene and opens the popup through the
 * option popup, as a tap would. It then checks the popup's labels, icon grid and buttons. Rows
 * reads each active grid row as the sprite names of its active items.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static MainScreenTests;

public class AccountInfoPopupTests
{
	/// <summary>Taps option, then its account info button, as the start does.</summary>
	static AccountInfoPopup Open(GameUiCtrl ui)
	{
		ui.OnClickOptionBt();
		Engine.Frame();
		((OptionPopup)Shown(PopupType.OptionPopup)).OnClickAccountInfoBt();
		Engine.Frame();
		return (AccountInfoPopup)Shown(PopupType.AccountInfoPopup);
	}

	static string[] Rows(AccountInfoPopup popup)
	{
		var rows = Enumerable.Range(0, popup._uiWarp.transform.childCount).Select(i => popup._uiWarp.transform.GetChild(i).gameObject);
		// A row counts only while it is active, and within it only its active items count. With
		// five slots per row, six icons read as a row of five and a row of one.
		return rows.Where(row => row.activeSelf).Select(row => string.Join(" ",
			row.GetComponent<UIPrefabLoader>()._itemList.Where(item => item.activeSelf).Select(item => item.GetComponent<AccountInfoItemListUi>()._iconSp.spriteName))).ToArray();
	}

	[Fact]
	public void OpeningShowsTheAccountBonuses()
	{
		var popup = Open(Start(info =>
		{
			info.stageInfo.stageData._transmigrationCnt = 2;
			// Each relic is set to its enum index plus 1. The expected Kill gold of 27% is the
			// relic's 7 plus 2 transmigrations at 10% each. Background gold, 29%, is the
			// commander's 9 plus the same 20.
			for (var relic = RelicType.AllStat; relic <= RelicType.AbilityUpItemExplore; ++relic)
				info.relicInfo[relic] = (int)relic + 1;
			info.commanderInfo[CommanderFunctionType.GoldBackground] = 9;
		}));
		Assert.Equal(("Account Info", "Coupon", true), (popup._nameLb.text, popup._couponBtLb.text, popup._couponBt.activeSelf));
		Assert.Equal("Transmigrations: 2\nAll stats +1%\nHp +2%\nAtk +3%\nSpd +4%\nDef +5%\nMdef +6%\nKill gold +27%\nTouch gold +28%\n"
			+ "Background gold +29%\nGrade-up items +9%\nAbility-up items +10%\nExplore grade-up items +11%\nExplore ability-up items +12%", popup._descLb.text);

		var ui = Start();
		// The language changes after the first frame; reopening then expects the coupon button
		// hidden.
		Mgr.langType = LangType.Kr;
		Assert.False(Open(ui)._couponBt.activeSelf);
	}

	[Fact]
	public void GridListsActiveCostumesThenItems()
	{
		var ui = Start();
		var popup = Open(ui);
		Assert.Equal(new[] { "costume_101 costume_103 costume_105 item_3 item_4" }, Rows(popup));

		popup.OnClickCloseBt();
		// GetData returns the stored row object, so marking costume 2 active changes the next
		// opening. The fourth costume takes a slot, and item_4 moves to a second row.
		DontDestroySingleton<ResourceMgr>.Instance.costumeLoader.GetData(2)._active = true;
		Assert.Equal(new[] { "costume_101 costume_102 costume_103 costume_105 item_3", "item_4" }, Rows(Open(ui)));
	}

	[Fact]
	public void CouponOpensTheCouponPage()
	{
		var popup = Open(Start());
		var clicks = SoundMgr.clickCount;
		// One tap should play exactly one click sound and open the coupon page.
		popup.OnClickCouponBt();
		Assert.True(clicks + 1 == SoundMgr.clickCount && Mgr.igawCtrl.couponShown);
	}

	[Fact]
	public void BackArrowAndBackKeyReturnToOption()
	{
		var ui = Start();
		Open(ui).OnClickBackArrowBt();
		Assert.True(Shown(PopupType.AccountInfoPopup) == null && Shown(PopupType.OptionPopup) != null);

		Shown(PopupType.OptionPopup).OnClickCloseBt();
		Open(ui);
		// Option hid itself when account info opened, so this escape reaches only the account
		// popup. That popup is expected to bring option back without asking to quit.
		Engine.Frame(KeyCode.Escape);
		Assert.True(Shown(PopupType.AccountInfoPopup) == null && Shown(PopupType.OptionPopup) != null && Shown(PopupType.MsgPopup) == null);
	}
}
