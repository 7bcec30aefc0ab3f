/*
 * Tests the main screen controller. Each test loads the scene, seeds the saved game before the
 * first frame, and then drives the screen with events, direct button calls and frames. Push sends
 * one event to GameMgr and runs a frame. Shown returns a popup only while it is active. The
 * engine's object list, clock and singletons are static and shared by every test, so the assembly
 * attribute turns off parallel runs.
 */
using System;
using UnityEngine;
using Xunit;
using static GameEventType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainScreenTests
{
	public static GameMgr Mgr => DontDestroySingleton<GameMgr>.Instance;

	public static Popup Shown(PopupType type)
	{
		var popup = DontDestroySingleton<PopupManager>.Instance._popups[(int)type];
		return popup.gameObject.activeSelf ? popup : null;
	}

	/// <summary>Loads the start's scene, sets the saved game, then runs the first frame.</summary>
	public static GameUiCtrl Start(Action<GameInfo> setup = null)
	{
		var ui = MainScene.Load();
		// Runs after Load and before the first frame, so the values set here are what the screen
		// reads while it starts.
		setup?.Invoke(Mgr.gameInfo);
		Engine.Frame();
		return ui;
	}

	static void Push(GameEventType type, params (string key, object value)[] pars)
	{
		var msg = new EventMsg(type);
		foreach (var par in pars)
			msg._params[par.key] = par.value;
		Mgr.PushEventMsg(msg);
		// One frame runs after each event, so assertions see the screen after that frame's work.
		Engine.Frame();
	}

	/// <summary>
	/// A menu counts as open when its panel's _go is active; the panel object itself stays active
	/// throughout.
	/// </summary>
	static bool Opened(GameUiCtrl ui, MainMenuType menu) => ui._panelUis[(int)menu]._go.activeSelf;

	[Fact]
	public void StartingSetsUpTheScreenAndListens()
	{
		// Seeds 1500 gold, a continue count of 4 and a looping stage. The start is expected to
		// show the gold as 1,500 and reset the continue count to 0.
		var ui = Start(info => { info.invenInfo[ItemIndex.Gold] = 1500; info.battleInfo.accumContinueStage = 4; info.stageInfo.stageLoop = true; });
		Assert.Equal(-90f, ui._topUi.localPosition.y);
		Assert.True(Mgr.adsCtrl.bannerShown && Opened(ui, MainMenuType.Hero) && ui._panelTabs[1].value && ui._battleStartBt.activeSelf && Mgr.remoteCtrl.fetchAsked);
		Assert.False(ui._battleMsgUi.gameObject.activeSelf || ui._questMarkGo.activeSelf);
		Assert.Equal(("Next Stage", "1,500", 0), (ui._nextStageBtLb.text, ui._goldLb.text, Mgr.gameInfo.battleInfo.accumContinueStage));
		Push(kActivateQuestMarkEvt);
		Assert.True(ui._questMarkGo.activeSelf);
		Push(kDeactivateQuestMarkEvt);
		Assert.False(ui._questMarkGo.activeSelf);
		// Destroy sends OnDestroy to the screen's behaviours; afterwards the quest event is
		// expected to leave the mark unchanged.
		UnityEngine.Object.Destroy(ui.gameObject);
		Push(kActivateQuestMarkEvt);
		Assert.False(ui._questMarkGo.activeSelf);

		// Second load: the state is left as Battle, GLink is active and the previous battle was a
		// dungeon. Expected: no banner, no battle start, the dungeon menu open and the state back
		// to BattleReady. GLink is reset straight after so later loads are unaffected.
		Mgr.battleStateMgr.SetState(BattleStateIndex.Battle);
		GLink.isActive = true;
		ui = Start(info => info.prevBattleType = BattleType.Dungeon);
		GLink.isActive = false;
		Assert.False(Mgr.adsCtrl.bannerShown || ui._battleStartBt.activeSelf || Opened(ui, MainMenuType.Hero));
		Assert.True(Opened(ui, MainMenuType.Dungeon) && Shown(PopupType.DungeonBattleListPopup) == null);
		Assert.Equal(BattleStateIndex.BattleReady, Mgr.battleStateMgr.currState);

		Mgr.adsCtrl.ShowBanner();
		// Third load: banner removal is bought and a dungeon battle is looping. The banner shown
		// just before is expected gone, with the top UI at 0 and the dungeon list popup open.
		ui = Start(info => { info.etcInfo.bannerOffBought = true; info.battleType = BattleType.Dungeon; info.stageInfo.stageLoop = true; });
		Assert.Equal((false, 0f), (Mgr.adsCtrl.bannerShown, ui._topUi.localPosition.y));
		Assert.True(ui._battleStartBt.activeSelf == false && Shown(PopupType.DungeonBattleListPopup) != null);
	}

	class CountingPanel : MainPanelUi
	{
		public int registered;
		/// <summary>
		/// Counts calls instead of registering anything.
		/// </summary>
		public override void RegisterEventListener() => ++registered;
	}

	[Fact]
	public void MenuTabsOpenTheirOwnPanel()
	{
		var ui = MainScene.Load();
		// Added to the quest panel's object before the first frame and given the same _go, then
		// put in the quest slot, so the screen drives this counting panel.
		var quest = ui._panelUis[2].gameObject.AddComponent<CountingPanel>();
		quest._go = ui._panelUis[2]._go;
		ui._panelUis[2] = quest;
		var clicks = SoundMgr.clickCount;
		Engine.Frame();
		// The first frame's own tab selection must not play a click.
		Assert.Equal(clicks, SoundMgr.clickCount);

		var buttons = new Action<bool>[] { ui.CommanderButton, ui.TeammateButton, ui.QuestButton, ui.DungeonButton, ui.RelicButton, ui.ShopButton, ui.ExploreButton, ui.EmblemButton };
		for (int i = 0; i < buttons.Length; ++i)
		{
			buttons[i](false);
			Assert.Equal(++clicks, SoundMgr.clickCount);
			// Each tap plays one click and leaves only its own panel open.
			for (int j = 0; j < buttons.Length; ++j)
				Assert.Equal(i == j, Opened(ui, (MainMenuType)j));
		}
		Assert.Equal(("Commander", "Emblem"), (ui._panelTabLbs[0].text, ui._panelTabLbs[7].text));
		ui.QuestButton();
		ui.QuestButton();
		Assert.Equal(2, quest.registered);
	}

	[Fact]
	public void EventsUpdateGoldStageAndBattleStart()
	{
		var ui = Start();
		var inven = Mgr.gameInfo.invenInfo;
		(inven[ItemIndex.GoldBillion], inven[ItemIndex.Gold], inven[ItemIndex.Gem]) = (3, 250000000, 42);
		Push(kUpdateGoldUiEvt);
		Assert.Equal(("3,250,000,000", "42"), (ui._goldLb.text, ui._gemLb.text));

		ui._stageLb.transform.localPosition = new Vector3(50, 10, 0);
		Push(kUpdateStageUiEvt, ("battleType", BattleType.Normal), ("resId", 12));
		Assert.Equal(("Stage 12", -90f), (ui._stageLb.text, ui._stageInfoBt.transform.localPosition.x));
		Push(kUpdateStageUiEvt, ("battleType", BattleType.Dungeon), ("resId", 2));
		// A dungeon stage is expected to show the name caption of dungeon 2 instead of a stage
		// number.
		Assert.Equal("Dragon Lair", ui._stageLb.text);

		Mgr.gameInfo.stageInfo.stageLoop = true;
		Push(kUpdateWaitUiEvt);
		Assert.True(ui._battleStartBt.activeSelf);
		ui.OnClickBattleStart();
		Assert.False(ui._battleStartBt.activeSelf || Mgr.gameInfo.stageInfo.stageLoop);
	}

	[Fact]
	public void BattleMessageShowsThenEnds()
	{
		var ui = Start();
		var ended = 0;
		Mgr.RegisterEventListener(kUpdateEndBattleMsgUiEvt, msg => ++ended);
		Push(kUpdateBattleMsgUiEvt, ("active", true), ("msg", "Boss!"), ("color", "ff0000"));
		Assert.Equal("[ff0000]Boss![-]", ui._battleMsgUi._msgLb.text);
		// The message lasts 1.5 seconds and each frame adds 0.1. After 14 more frames it should
		// still be shown. Within 4 more it should have ended, with the end event fired once.
		for (int i = 0; i < 14; ++i)
			Engine.Frame();
		Assert.True(ui._battleMsgUi.gameObject.activeSelf);
		for (int i = 0; i < 4; ++i)
			Engine.Frame();
		Assert.Equal((false, 1), (ui._battleMsgUi.gameObject.activeSelf, ended));
		// An empty message followed by active false must leave the message hidden.
		Push(kUpdateBattleMsgUiEvt, ("active", true), ("msg", ""), ("color", ""));
		Push(kUpdateBattleMsgUiEvt, ("active", false), ("msg", ""), ("color", ""));
		Assert.False(ui._battleMsgUi.gameObject.activeSelf);
	}

	[Fact]
	public void ButtonsOpenPopupsAndShare()
	{
		var ui = Start();
		ui.OnClickOptionBt();
		Shown(PopupType.OptionPopup).OnClickCloseBt();
		ui.OnClickStageInfoBt();
		Assert.True(Shown(PopupType.OptionPopup) == null && Shown(PopupType.StageInfoPopup) != null);
		Shown(PopupType.StageInfoPopup).OnClickCloseBt();
		Assert.False(DontDestroySingleton<PopupManager>.Instance.ExistPopup());

		ui.OnClickShareBt();
		// The share is expected only after a frame; the shared texture takes the 720x1280 screen
		// size.
		Engine.Frame();
		var share = Mgr.gameServiceCtrl;
		Assert.Equal(("Title", "Come and fight beside me!", 720, 1280), (share.sharedTitle, share.sharedMsg, share.sharedWidth, share.sharedHeight));
	}

	[Fact]
	public void BackKeyAsksToExit()
	{
		Start();
		Engine.Frame(KeyCode.Escape);
		var msgPopup = (MsgPopup)Shown(PopupType.MsgPopup);
		Assert.Equal("Do you want to quit the game?", msgPopup._msgLb.text);
		msgPopup.OnClickCloseBt();
		// After the question is closed, a second escape only asks again; quitting needs the ok
		// tap.
		Engine.Frame(KeyCode.Escape);
		Assert.False(Application.quitAsked);
		msgPopup.OnClickOkBt();
		Assert.True(Application.quitAsked);

		Start().OnClickOptionBt();
		// With option open, escape is expected to act on the option popup and not to ask to quit.
		Engine.Frame(KeyCode.Escape);
		Assert.Null(Shown(PopupType.MsgPopup));
	}

	[Fact]
	public void TabStripArrowsFollowItsPosition()
	{
		var ui = Start();
		// At x 0 only the right arrow shows, at -200 only the left, and at -50 both show.
		foreach (var (x, left, right) in new[] { (0f, false, true), (-50f, true, true), (-200f, true, false) })
		{
			ui._buttonTabSv.transform.localPosition = new Vector3(x, 0, 0);
			ui._buttonTabSv.onDragFinished();
			Assert.Equal((left, right), (ui._leftArrowSp.activeSelf, ui._rightArrowSp.activeSelf));
		}
	}

	[Fact]
	public void FadeOutThenIn()
	{
		var ui = Start();
		var fade = ui._fadeUi._fadeSp;
		var ends = "";
		ui.StartFade(0.5f, 0.5f, () => ends += "in", () => ends += "out" + fade.alpha);
		float last;
		do
		{
			// Frames run while alpha rises. The loop stops at the first frame of the fade back, by
			// which time fadeOutEndCb has recorded alpha 1.
			last = fade.alpha;
			Engine.Frame();
		} while (fade.alpha > last);
		Assert.Equal("out1", ends);
		// Six frames of 0.1 seconds cover the 0.5-second fade back, ending at alpha 0 with the in
		// callback run.
		for (int i = 0; i < 6; ++i)
			Engine.Frame();
		Assert.Equal(("out1in", 0f), (ends, fade.alpha));
	}

	[Fact]
	public void CommanderAttackWaitsForBusyUnits()
	{
		var ui = Start();
		var units = Mgr.characterMgr;
		// The waiting and the dead unit keep their states, yet the attack still happens later. So
		// only the attacking enemy holds it back, and two frames after that enemy goes idle the
		// state should be CommanderAttack.
		units.teamList[0] = new CharacterObj { currState = UnitStateIndex.AttackWait };
		units.teamList[1] = new CharacterObj { currState = UnitStateIndex.Dead };
		units.enemyList[4] = new CharacterObj { currState = UnitStateIndex.Attack };
		ui.StartCoroutineWaitAndCommanderAttack();
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(BattleStateIndex.BattleReady, Mgr.battleStateMgr.currState);
		units.enemyList[4].currState = UnitStateIndex.Idle;
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(BattleStateIndex.CommanderAttack, Mgr.battleStateMgr.currState);
	}
}
