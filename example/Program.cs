// The start: builds the main scene as the engine would load it, runs frames, and takes each
// command-line word as one user action, printing what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MainScene
{
	/// <summary>Unloads what is there and builds the main scene; its first frame is still to run.</summary>
	public static GameUiCtrl Load()
	{
		// Clears every object, started behaviour and coroutine left from a previous load, and
		// resets the clock and the quit flag. Without it, a second Load would keep the old scene's
		// objects running beside the new ones.
		Engine.Reset();
		// Build fills only unset public fields of a GameObject or Component type. The root gets
		// its labels and buttons as children here, but the array fields stay null and are made
		// below. AddComponent sends the component's Awake before Build links those children.
		var ui = (GameUiCtrl)Build(typeof(GameUiCtrl), "GameUiCtrl", null);
		// One entry per MainMenuType value; the tab, label and panel arrays are all indexed by
		// that value.
		var menuCount = Enum.GetValues<MainMenuType>().Length;
		ui._panelTabs = new UIToggle[menuCount];
		ui._panelTabLbs = new UILabel[menuCount];
		ui._panelUis = new MainPanelUi[menuCount];
		for (int i = 0; i < menuCount; ++i)
		{
			// Tabs are named Tab1 to Tab8 and added to the scroll view in enum order, so child i
			// of the strip is tab i.
			ui._panelTabs[i] = (UIToggle)Build(typeof(UIToggle), "Tab" + (i + 1), ui._buttonTabSv.transform);
			ui._panelTabLbs[i] = (UILabel)Build(typeof(UILabel), "TabLb", ui._panelTabs[i].transform);
			// The enum's name gives panel names such as HeroPanel for index 1. Only each panel's
			// _go is hidden; the panel object itself stays active.
			ui._panelUis[i] = (MainPanelUi)Build(typeof(MainPanelUi), (MainMenuType)i + "Panel", ui.transform);
			ui._panelUis[i]._go.SetActive(false);
		}
		ui._stageLb.width = 200;
		// UIWidget alpha starts at 1, so without this the full-screen fade sprite would cover the
		// screen from the start.
		ui._fadeUi._fadeSp.alpha = 0f;

		var popupMgr = (PopupManager)Build(typeof(PopupManager), "PopupManager", null);
		// The order must match PopupType because PopupManager indexes _popups by the enum value.
		// The dungeon list and stage info slots are plain Popup objects named after their
		// PopupType.
		var popupClasses = new[] { typeof(OptionPopup), typeof(Popup), typeof(Popup), typeof(AccountInfoPopup), typeof(MsgPopup) };
		popupMgr._popups = popupClasses.Select((type, i) => (Popup)Build(type, ((PopupType)i).ToString(), popupMgr.transform)).ToArray();
		var accountInfo = (AccountInfoPopup)popupMgr._popups[(int)PopupType.AccountInfoPopup];
		accountInfo._itemIndices = new[] { ItemIndex.GradeUpItem, ItemIndex.AbilityUpItem };
		// The prefab is a hidden root object. Instantiate copies its activeSelf, so each copied
		// item also starts hidden.
		var itemPrefab = Build(typeof(AccountInfoItemListUi), "AccountInfoItem", null).gameObject;
		itemPrefab.SetActive(false);
		// Four rows of five slots leave room for 20 icons. AddComponent sends the loader's Awake
		// while _itemCount is still 0, so no copies are made here; they come from a later
		// CreateItem call.
		for (int i = 0; i < 4; ++i)
		{
			var row = new GameObject("Row" + i);
			row.transform.SetParent(accountInfo._uiWarp.transform);
			var loader = row.AddComponent<UIPrefabLoader>();
			loader._itemPrefab = itemPrefab;
			loader._itemCount = 5;
		}
		// Every popup starts hidden; PopupManager counts shown popups by activeSelf.
		foreach (var popup in popupMgr._popups)
			popup.gameObject.SetActive(false);
		return ui;
	}

	/// <summary>A GameObject with the component, each of its unset public object fields linked to a new child.</summary>
	static Component Build(Type type, string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		// A GameObject already owns a Transform. For GameObject fields, the child is built as a
		// bare Transform and its object is used, so no second Transform is added.
		var component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
		foreach (var field in type.GetFields())
		{
			// Fields set in their declarations or by Awake are kept. Each new child is built by
			// the same rule, so nested fields fill recursively; for example, the fade UI child
			// gets its own _fadeSp child.
			if (field.GetValue(component) != null)
				continue;
			if (field.FieldType == typeof(GameObject))
				field.SetValue(component, Build(typeof(Transform), field.Name, go.transform).gameObject);
			else if (field.FieldType.IsSubclassOf(typeof(Component)))
				field.SetValue(component, Build(field.FieldType, field.Name, go.transform));
		}
		return component;
	}
}

static class Program
{
	public static void Main(string[] args)
	{
		var ui = MainScene.Load();
		// The first frame runs Start on every active behaviour, so the screen is set up only after
		// it.
		Engine.Frame();
		Print(ui);

		var popupMgr = DontDestroySingleton<PopupManager>.Instance;
		var accountInfo = (AccountInfoPopup)popupMgr._popups[(int)PopupType.AccountInfoPopup];
		var optionPopup = (OptionPopup)popupMgr._popups[(int)PopupType.OptionPopup];
		var msgPopup = (MsgPopup)popupMgr._popups[(int)PopupType.MsgPopup];
		// Each word: the button's object, which must be on screen to be tapped, and the tap.
		var taps = new Dictionary<string, (GameObject button, Action tap)>
		{
			// Option and share hang on the screen root, so they can be tapped whenever the main
			// screen is shown, even with a popup over it.
			["option"] = (ui.gameObject, ui.OnClickOptionBt),
			["account"] = (optionPopup.gameObject, optionPopup.OnClickAccountInfoBt),
			["coupon"] = (accountInfo._couponBt, accountInfo.OnClickCouponBt),
			["backarrow"] = (accountInfo.gameObject, accountInfo.OnClickBackArrowBt),
			["ok"] = (msgPopup.gameObject, msgPopup.OnClickOkBt),
			["share"] = (ui.gameObject, ui.OnClickShareBt),
			["battle"] = (ui._battleStartBt, ui.OnClickBattleStart),
			["stageinfo"] = (ui._stageInfoBt, ui.OnClickStageInfoBt),
		};
		var tabs = new Action<bool>[] { ui.CommanderButton, ui.TeammateButton, ui.QuestButton, ui.DungeonButton, ui.RelicButton, ui.ShopButton, ui.ExploreButton, ui.EmblemButton };
		for (int i = 0; i < tabs.Length; ++i)
		{
			// Copied into a local so each lambda keeps its own action; the loop variable i is
			// shared by all iterations.
			var tab = tabs[i];
			// The word is the lower-case enum name, so TeammateButton at index 1 answers to hero.
			taps[((MainMenuType)i).ToString().ToLower()] = (ui._panelTabs[i].gameObject, () => tab(false));
		}

		foreach (var word in args)
		{
			Console.WriteLine("> " + word);
			// Picks the last active popup in PopupType order, not the most recently opened. With
			// option and the quit message both shown, close goes to MsgPopup.
			var shownPopup = popupMgr._popups.LastOrDefault(popup => popup.gameObject.activeSelf);
			// Set again before every word so close acts on the popup shown now. With none shown,
			// the button is null, the not-on-screen branch runs and the lambda is never called.
			taps["close"] = (shownPopup?.gameObject, () => shownPopup.OnClickCloseBt());
			// Escape is a key, not a button: the frame delivers it to every active behaviour's
			// Update.
			if (word == "escape")
				Engine.Frame(KeyCode.Escape);
			else if (taps.TryGetValue(word, out var button) == false)
				Console.WriteLine("unknown word: " + word);
			else if (button.button == null || button.button.activeInHierarchy == false)
				Console.WriteLine(word + " is not on screen");
			else
			{
				button.tap();
				Engine.Frame();
			}
			Print(ui);
			// Stops reading words once something has asked the application to quit.
			if (Application.quitAsked)
				break;
		}
	}

	static void Print(GameUiCtrl ui)
	{
		var gameMgr = DontDestroySingleton<GameMgr>.Instance;
		var share = gameMgr.gameServiceCtrl;
		Console.WriteLine($"  battle start shown: {ui._battleStartBt.activeInHierarchy}, banner up: {gameMgr.adsCtrl.bannerShown}, coupon page opened: {gameMgr.igawCtrl.couponShown}, quit: {Application.quitAsked}");
		// Printed only once a share has happened.
		if (share.sharedTitle != null)
			Console.WriteLine($"  shared: {share.sharedTitle} / {share.sharedMsg} / {share.sharedWidth}x{share.sharedHeight}");
		PrintShown(ui.transform);
		PrintShown(DontDestroySingleton<PopupManager>.Instance.transform);
	}

	/// <summary>The shown objects that show something: labels, sprites, the open panel and popups.</summary>
	static void PrintShown(Transform t)
	{
		var go = t.gameObject;
		// An inactive object hides its whole subtree, so its children are not visited.
		if (go.activeSelf == false)
			return;
		// Label text wins over a sprite name when an object has both.
		var shows = go.GetComponent<UILabel>()?.text ?? go.GetComponent<UISprite>()?.spriteName;
		// Popups and opened panels print only their name, not their text; their children are still
		// walked below.
		if (go.GetComponent<Popup>() != null || go.GetComponent<MainPanelUi>()?._go.activeSelf == true)
			Console.WriteLine("  shown: " + go.name);
		else if (string.IsNullOrEmpty(shows) == false)
			Console.WriteLine($"  {go.name}: {shows.Replace("\n", " / ")}");
		for (int i = 0; i < t.childCount; ++i)
			PrintShown(t.GetChild(i));
	}
}
