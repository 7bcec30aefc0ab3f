/*
 * Shows and hides the game's popups, which are objects kept in one array on PopupManager.
 * ShowPopup counts the popups already active and calls the chosen popup's Show. Show stores the
 * callbacks, activates the object and runs SetupDialog. A button handler ends in ProcHide, which
 * deactivates the object and then calls the finish and close callbacks with the result. The back
 * key is read in each active popup's Update, which calls OnClickBackBt.
 */
using System;
using System.Linq;
using UnityEngine;

public class PopupData { }

/// <summary>
/// Base of the popups. Show keeps its arguments and sets the dialog up; ProcHide hides it and
/// reports the result to the finish callback, then to the close callback.
/// </summary>
public class Popup : MonoBehaviour
{
	protected PopupBtType _btType;
	protected int _popupIdx;
	protected PopupData _popupData;
	protected Action<int, BtResultType, object> _finishCb;
	protected Action<BtResultType, object> _closeFinishCb;

	public virtual void Show(PopupBtType dialogType,
		int baseDepth, int popupIdx, int myPopupCnt, PopupData popupData,
		Action<int, BtResultType, object> finishCb, Action<BtResultType, object> closeFinishCb)
	{
		_btType = dialogType;
		_popupIdx = popupIdx;
		_popupData = popupData;
		_finishCb = finishCb;
		_closeFinishCb = closeFinishCb;
		// The object is made active before SetupDialog, so a subclass sets up a shown dialog using
		// the arguments just stored.
		gameObject.SetActive(true);
		SetupDialog();
	}

	protected virtual void SetupDialog() { }

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	protected void ProcHide(BtResultType result)
	{
		// Hiding comes first, so a callback that opens another popup, or this one again, finds
		// this one already closed.
		Hide();
		_finishCb?.Invoke(_popupIdx, result, _popupData);
		_closeFinishCb?.Invoke(result, _popupData);
	}

	void Update()
	{
		// Each active popup checks the key itself, so when several are shown in the same frame,
		// every one of them gets the back press.
		if (Input.GetKeyUp(KeyCode.Escape))
			OnClickBackBt();
	}

	protected virtual void OnClickBackBt()
	{
		SoundMgr.PlayClickSound();
	}

	public void OnClickCloseBt()
	{
		SoundMgr.PlayClickSound();
		ProcHide(BtResultType.kCancel);
	}
}

/// <summary>One popup object per PopupType, given by the scene in PopupType order.</summary>
public class PopupManager : MonoBehaviour
{
	public Popup[] _popups;

	public void ShowPopup(PopupType popupType, PopupBtType btType, PopupData popupData, Action<BtResultType, object> closeCb)
	{
		var popupCnt = _popups.Count(popup => popup.gameObject.activeSelf);
		// The count of shown popups is passed as the depth, and that count plus one as this
		// popup's count. With the option popup open, opening another passes 1 and 2. Popups shown
		// this way get no finish callback.
		_popups[(int)popupType].Show(btType, popupCnt, (int)popupType, popupCnt + 1, popupData, null, closeCb);
	}

	public void ShowMsgPopup(PopupBtType btType, string captionId, Action<BtResultType, object> closeCb)
	{
		((MsgPopup)_popups[(int)PopupType.MsgPopup])._captionId = captionId;
		ShowPopup(PopupType.MsgPopup, btType, null, closeCb);
	}

	public bool ExistPopup()
	{
		return _popups.Any(popup => popup.gameObject.activeSelf);
	}
}

public class MsgPopup : Popup
{
	public UILabel _msgLb;
	public string _captionId;

	protected override void SetupDialog()
	{
		_msgLb.text = ResourceMgr.GetCapt(_captionId);
	}

	public void OnClickOkBt()
	{
		SoundMgr.PlayClickSound();
		ProcHide(BtResultType.kOk);
	}
}

public class OptionPopup : Popup
{
	public void OnClickAccountInfoBt()
	{
		SoundMgr.PlayClickSound();
		// Option closes first and runs its callbacks, so the account info popup ends up the only
		// one open.
		ProcHide(BtResultType.kCancel);
		DontDestroySingleton<PopupManager>.Instance.ShowPopup(PopupType.AccountInfoPopup, PopupBtType.kOk, null, null);
	}
}
