/*
 * Drives the main game screen UI. On Start it sets up the banner ad, initializes the tab panels,
 * picks the starting tab and puts the battle state machine into BattleReady. After that it reacts
 * to GameMgr events through HandleEventType, updating the battle message, stage label, gold and
 * gem labels, quest mark and battle start button. The tab buttons all go through
 * RefreshMainPanelUi, which opens one panel and closes the rest. Coroutines handle screenshot
 * sharing and waiting for units to settle before the commander attack.
 */
using System.Collections;
using UnityEngine;

public class GameUiCtrl : IUiCtrl
{
	public UIRoot _uiRoot;
	public GameObject _goldIconGo;
	public GameObject _questMarkGo;
	public GameObject _battleStartBt;
	public GameObject _waitModeUi;
	public GameObject _stageInfoBt;
	public GameObject _rightArrowSp;
	public GameObject _leftArrowSp;
	public UILabel _stageLb;
	public UILabel _goldLb;
	public UILabel _gemLb;
	public UILabel _nextStageBtLb;
	public UISprite _goldIconSp;
	public BattleMsgUi _battleMsgUi;
	public AutoFadeUi _fadeUi;
	public Transform _topUi;
	public UIScrollView _buttonTabSv;
	public UIToggle[] _panelTabs;
	public MainPanelUi[] _panelUis;
	public UILabel[] _panelTabLbs;


	void Awake()    
	{
		name = "UI Root";
	}

	protected override void Start()
	{
		// base.Start runs Init, which registers the event listeners below before any UI state is
		// set here.
		base.Start();

		// With banners on, the top UI is lowered by 90 units, and the banner is shown only while
		// GLink is inactive. With banners off, the banner is destroyed instead.
		if (DontDestroySingleton<GameMgr>.Instance.gameInfo.etcInfo.BannerOff() == false)
		{
			_topUi.localPosition = new Vector3(0.0f, -90.0f, 0.0f);

			if (GLink.isActive == false)
				DontDestroySingleton<GameMgr>.Instance.adsCtrl.ShowBanner();
		}
		else
		{
			DontDestroySingleton<GameMgr>.Instance.adsCtrl.DestroyBanner();
		}

		// Panels get their owner before any tab is opened, since OpenUi calls the panel's Refresh.
		for (int i = 0; i < _panelUis.Length; ++i)
			_panelUis[i].Init(this);

		var battleType = DontDestroySingleton<GameMgr>.Instance.gameInfo.battleType;
		// Coming back to a normal battle from another battle type opens the dungeon tab; every
		// other case opens the hero tab. Passing true sets the tab toggle and skips the click
		// sound.
		if (battleType == BattleType.Normal && DontDestroySingleton<GameMgr>.Instance.gameInfo.prevBattleType != BattleType.Normal)
		{
			DungeonButton(true);
		}
		else
		{
			TeammateButton(true);
		}

		// Non-normal battles hide the start button and open the dungeon battle list. Normal
		// battles show the button only while the stage is looping.
		if (battleType != BattleType.Normal)
		{
			NGUITools.SetActiveSelf(_battleStartBt, false);
			DontDestroySingleton<PopupManager>.Instance.ShowPopup(PopupType.DungeonBattleListPopup, PopupBtType.kOk, null, null);
		}
		else
		{
			NGUITools.SetActiveSelf(_battleStartBt, DontDestroySingleton<GameMgr>.Instance.gameInfo.stageInfo.stageLoop);
		}

		_nextStageBtLb.text = ResourceMgr.GetCapt("next_stage");
		// The continued-stage count is reset before the state machine enters BattleReady.
		DontDestroySingleton<GameMgr>.Instance.gameInfo.battleInfo.accumContinueStage = 0;
		DontDestroySingleton<GameMgr>.Instance.battleStateMgr.SetState(BattleStateIndex.BattleReady);
		UpdateGoldUi();
		UpdateBattleMsgUi(false, string.Empty, string.Empty);
		NGUITools.SetActiveSelf(_questMarkGo, false);
		_buttonTabSv.onDragFinished = OnDragFinished;
		// Called once directly so the scroll arrows match the starting position before any drag
		// happens.
		OnDragFinished();

		// 리모트 설정 로딩
		DontDestroySingleton<GameMgr>.Instance.remoteCtrl.FetchAsync();
	}

	void Update()
	{
		// Escape asks for exit confirmation only when no popup is open, and only an OK answer
		// quits.
		if (Input.GetKeyUp(KeyCode.Escape) && DontDestroySingleton<PopupManager>.Instance.ExistPopup() == false)
		{
			DontDestroySingleton<PopupManager>.Instance.ShowMsgPopup(PopupBtType.kOkCancel, "confirm_exit", (result, closeData) => {
				if (result == BtResultType.kOk)
					CommonUtil.Exit();
			});
		}
	}

	protected override void RegisterEvent()
	{
		DontDestroySingleton<GameMgr>.Instance.RegisterEventListener(GameEventType.kUpdateBattleMsgUiEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.RegisterEventListener(GameEventType.kUpdateStageUiEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.RegisterEventListener(GameEventType.kUpdateGoldUiEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.RegisterEventListener(GameEventType.kActivateQuestMarkEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.RegisterEventListener(GameEventType.kDeactivateQuestMarkEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.RegisterEventListener(GameEventType.kUpdateWaitUiEvt, HandleEventType);
	}

	protected override void UnregisterEvent()
	{
		DontDestroySingleton<GameMgr>.Instance.UnregisterEventListener(GameEventType.kUpdateBattleMsgUiEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.UnregisterEventListener(GameEventType.kUpdateStageUiEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.UnregisterEventListener(GameEventType.kUpdateGoldUiEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.UnregisterEventListener(GameEventType.kActivateQuestMarkEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.UnregisterEventListener(GameEventType.kDeactivateQuestMarkEvt, HandleEventType);
		DontDestroySingleton<GameMgr>.Instance.UnregisterEventListener(GameEventType.kUpdateWaitUiEvt, HandleEventType);
	}

	private void HandleEventType(EventMsg evtMsg)
	{
		switch (evtMsg._evtType)
		{
			case GameEventType.kUpdateBattleMsgUiEvt:
				{
					// Each event carries its arguments in _params by key. A missing key, or a
					// value of a different type, throws at these casts.
					var active = (bool)evtMsg._params["active"];
					UpdateBattleMsgUi(active, (string)evtMsg._params["msg"], (string)evtMsg._params["color"]);
				}
				break;

			case GameEventType.kUpdateStageUiEvt:
				{
					var battleType = (BattleType)evtMsg._params["battleType"];
					var resId = (int)evtMsg._params["resId"];
					UpdateStageUi(battleType, resId);
				}
				break;

			case GameEventType.kUpdateGoldUiEvt:
				UpdateGoldUi();
				break;

			case GameEventType.kDeactivateQuestMarkEvt:
				NGUITools.SetActiveSelf(_questMarkGo, false);
				break;

			case GameEventType.kActivateQuestMarkEvt:
				NGUITools.SetActiveSelf(_questMarkGo, true);
				break;

			case GameEventType.kUpdateWaitUiEvt:
				// Pairs with OnClickBattleStart: the start button reappears whenever the stage
				// loop is on again.
				bool stageLoop = DontDestroySingleton<GameMgr>.Instance.gameInfo.stageInfo.stageLoop;
				NGUITools.SetActiveSelf(_battleStartBt, stageLoop);
				break;
		}
	}

	private void UpdateBattleMsgUi(bool active, string msg, string color)
	{
		NGUITools.SetActiveSelf(_battleMsgUi.gameObject, active);

		if (active)
		{
			// Inside the callback active is always true, so the negation hides the message when
			// its display ends. Listeners are then told through kUpdateEndBattleMsgUiEvt.
			_battleMsgUi.Show(color, msg, ()=> {
				NGUITools.SetActiveSelf(_battleMsgUi.gameObject, !active);
				DontDestroySingleton<GameMgr>.Instance.PushEventMsg(new EventMsg(GameEventType.kUpdateEndBattleMsgUiEvt));
			});
		}
	}

	private void UpdateStageUi(BattleType battleType, int resId)
	{
		if (battleType == BattleType.Normal)
		{
			_stageLb.text = string.Format("Stage {0}", resId.ToString());
		}
		else
		{
			var data = DontDestroySingleton<ResourceMgr>.Instance.dungeonLoader.GetData(resId);
			_stageLb.text = ResourceMgr.GetCapt(data._nameCaptId);
		}

		var pos = _stageLb.transform.localPosition;
		// The info button moves left of the label's position by half the label width plus 40. The
		// width is an int, so a 201-wide label gives 100 + 40 = 140.
		pos.x -= _stageLb.width / 2 + 40;
		_stageInfoBt.transform.localPosition = pos;
	}

	private void UpdateGoldUi()
	{
		// Gold is kept as two inventory counts, Gold and GoldBillion, and the label shows
		// MathFunc.CalcNumberNew applied to both.
		var gold = DontDestroySingleton<GameMgr>.Instance.gameInfo.invenInfo.GetItemNum(ItemIndex.Gold);
		var goldBillion = DontDestroySingleton<GameMgr>.Instance.gameInfo.invenInfo.GetItemNum(ItemIndex.GoldBillion);
		_goldLb.text = MathFunc.CalcNumberNew(goldBillion, gold);

		var gem = DontDestroySingleton<GameMgr>.Instance.gameInfo.invenInfo.GetItemNum(ItemIndex.Gem);
		_gemLb.text = gem.ToString();
	}

	private void RefreshMainPanelUi(MainMenuType mainMenuType, bool setToggle)
	{
		// _panelTabLbs and _panelTabs use the same index, so both must be at least as long as
		// _panelUis. Each panel's array position must also equal its MainMenuType value.
		for (int i = 0; i < _panelUis.Length; ++i)
		{
			// Tab captions are keyed from 1, so index 0 reads menu_tab_1.
			_panelTabLbs[i].text = ResourceMgr.GetCapt(string.Format("menu_tab_{0}", i + 1));

			if (i == (int)mainMenuType)
			{
				_panelUis[i].OpenUi();

				// Only code-driven calls pass true, and those set the toggle here to match the
				// opened panel. The button methods also skip the click sound in that case.
				if (setToggle)
					_panelTabs[i].value = true;
			}
			else  
				_panelUis[i].CloseUi(mainMenuType);
		}
	}

	public void StartFade(float aFadeOutTime, float aFadeInTime, VoidCallback fadeInEndCb, VoidCallback fadeOutEndCb)
	{
		_fadeUi.StartFade(aFadeOutTime, aFadeInTime, fadeInEndCb, fadeOutEndCb);
	}

	#region OnClick
	/// <summary>
	/// Each tab button below plays the click sound only when called without setToggle, then opens
	/// its own panel through RefreshMainPanelUi.
	/// </summary>
	public void CommanderButton(bool setToggle = false)
	{
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Commander, setToggle);
	}

	public void TeammateButton(bool setToggle = false)
	{
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Hero, setToggle);
	}

	public void QuestButton(bool setToggle = false)
	{
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Quest, setToggle);
	}

	public void DungeonButton(bool setToggle = false)
	{
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Dungeon, setToggle);
	}

	public void RelicButton(bool setToggle = false)
	{    
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Relic, setToggle);
	}

	public void ShopButton(bool setToggle = false)
	{    
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Shop, setToggle);
	}

	public void ExploreButton(bool setToggle = false)
	{
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Explore, setToggle);
	}

	public void EmblemButton(bool setToggle = false)
	{
		if (setToggle == false)
			SoundMgr.PlayClickSound();

		RefreshMainPanelUi(MainMenuType.Emblem, setToggle);
	}

	public void OnClickShareBt()
	{
		SoundMgr.PlayClickSound();

		StartCoroutine(PostScreenshot());
	}

	IEnumerator PostScreenshot()
	{
		// Waiting for the end of the frame lets ReadPixels copy the finished frame from the
		// screen.
		yield return new WaitForEndOfFrame();

		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		DontDestroySingleton<GameMgr>.Instance.gameServiceCtrl.ShareMedia("Title", ResourceMgr.GetCapt("share_msg"), tex);

		// The texture is destroyed as soon as ShareMedia returns, so ShareMedia must take what it
		// needs from the texture before returning.
		Destroy(tex);
	}

	public void OnClickOptionBt()
	{
		SoundMgr.PlayClickSound();

		DontDestroySingleton<PopupManager>.Instance.ShowPopup(PopupType.OptionPopup, PopupBtType.kOk, null, null);
	}

	public void OnClickBattleStart()
	{
		SoundMgr.PlayClickSound();

		// Ends the stage loop and hides the button. kUpdateWaitUiEvt shows the button again when
		// the loop turns back on.
		DontDestroySingleton<GameMgr>.Instance.gameInfo.stageInfo.ResetStageLoop();
		NGUITools.SetActiveSelf(_battleStartBt, false);
	}

	public void OnClickStageInfoBt()
	{
		SoundMgr.PlayClickSound();
		DontDestroySingleton<PopupManager>.Instance.ShowPopup(PopupType.StageInfoPopup, PopupBtType.kOk, null, null);
	}

	public void StartCoroutineWaitAndCommanderAttack()
	{
		StartCoroutine(WaitAndCommanderAttack());
	}

	/// <summary>
	/// Polls once per frame until every present team and enemy unit in the first kTeamSlotCount
	/// slots is Idle, AttackWait or Dead, then runs the commander attack. After the check passes
	/// the loop still yields once, so the attack happens one frame later. Both lists need at least
	/// kTeamSlotCount entries.
	/// </summary>
	IEnumerator WaitAndCommanderAttack()
	{
		bool stepNext = false;
		while(stepNext == false)
		{  
			var allWait = true;
			for (int i = 0; i < ConstHelper.kTeamSlotCount; ++i)
			{    
				var tObj = DontDestroySingleton<GameMgr>.Instance.characterMgr.teamList[i];
				// A null slot counts as waiting. The first busy unit ends this frame's scan.
				if (tObj != null && 
					tObj.IsCurrState(UnitStateIndex.Idle) == false && 
					tObj.IsCurrState(UnitStateIndex.AttackWait) == false &&
					tObj.IsCurrState(UnitStateIndex.Dead) == false)
				{
					allWait = false;
					break;
				}

				var eObj = DontDestroySingleton<GameMgr>.Instance.characterMgr.enemyList[i];
				if (eObj != null && 
					eObj.IsCurrState(UnitStateIndex.Idle) == false && 
					eObj.IsCurrState(UnitStateIndex.AttackWait) == false &&
					eObj.IsCurrState(UnitStateIndex.Dead) == false)
				{
					allWait = false;
					break;
				}
			}

			if (allWait == true)
				stepNext = true;

			yield return null;
		}

		DontDestroySingleton<GameMgr>.Instance.gameInfo.battleInfo.ProcCommanderAttack();
	}

	public void OnDragFinished()
	{
		var uiLocalPosX = _buttonTabSv.transform.localPosition.x;

		// The arrows follow the tab strip's x position. At 0 or more only the right arrow shows,
		// below -121 only the left arrow shows, and in between both show. For example, x -50 shows
		// both and x -130 shows only the left.
		if(uiLocalPosX >= 0)
		{
			NGUITools.SetActiveSelf(_rightArrowSp, true);
			NGUITools.SetActiveSelf(_leftArrowSp, false);
		}
		else if (uiLocalPosX < -121)
		{
			NGUITools.SetActiveSelf(_leftArrowSp, true);
			NGUITools.SetActiveSelf(_rightArrowSp, false);
		}
		else
		{
			NGUITools.SetActiveSelf(_rightArrowSp, true);
			NGUITools.SetActiveSelf(_leftArrowSp, true);
		}
	}
	#endregion
}
