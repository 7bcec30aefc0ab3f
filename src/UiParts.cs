/*
 * Small view pieces for the main screen and the account popup: a loader that copies a row item, an
 * icon setter, a timed battle message and a two-way fade. The message and the fade run as
 * coroutines on their own object. They advance once per frame and stop if that object is
 * deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Copies its item prefab _itemCount times under itself.</summary>
public class UIPrefabLoader : MonoBehaviour
{
	public GameObject _itemPrefab;
	public int _itemCount;
	public List<GameObject> _itemList = new List<GameObject>();

	void Awake()
	{
		// Creates items only when the list is empty, so a filled list is not added to again.
		if (_itemList.Count == 0)
			CreateItem();
	}

	public void CreateItem()
	{
		// Appends without clearing, so a second call doubles the items.
		for (int i = 0; i < _itemCount; ++i)
			_itemList.Add(Instantiate(_itemPrefab, transform));
	}
}

public class AccountInfoItemListUi : MonoBehaviour
{
	public UISprite _iconSp;

	public void SetInfo(Res.LoaderType type, int id)
	{
		// A costume with id 101 gives costume_101; any other loader type uses the item_ form.
		_iconSp.spriteName = string.Format(type == Res.LoaderType.kCostumeLoader ? "costume_{0}" : "item_{0}", id);
	}
}

/// <summary>Shows a coloured message and calls finishCb once it has been up for its display time.</summary>
public class BattleMsgUi : MonoBehaviour
{
	public UILabel _msgLb;

	public void Show(string color, string msg, VoidCallback finishCb)
	{
		_msgLb.text = string.Format("[{0}]{1}[-]", color, msg);
		StartCoroutine(WaitAndFinish(finishCb));
	}

	IEnumerator WaitAndFinish(VoidCallback finishCb)
	{
		// The message stays up for 1.5 seconds of frame time before finishCb runs; the label is
		// not cleared here.
		yield return new WaitForSeconds(ConstHelper.kBattleMsgShowTime);
		finishCb();
	}
}

/// <summary>Fades the full-screen sprite out (alpha 0 to 1), then back in (1 to 0).</summary>
public class AutoFadeUi : MonoBehaviour
{
	public UISprite _fadeSp;

	public void StartFade(float fadeOutTime, float fadeInTime, VoidCallback fadeInEndCb, VoidCallback fadeOutEndCb)
	{
		StartCoroutine(Fade(fadeOutTime, fadeInTime, fadeInEndCb, fadeOutEndCb));
	}

	IEnumerator Fade(float fadeOutTime, float fadeInTime, VoidCallback fadeInEndCb, VoidCallback fadeOutEndCb)
	{
		for (float t = 0; t < fadeOutTime; t += Time.deltaTime)
		{
			_fadeSp.alpha = t / fadeOutTime;
			yield return null;
		}
		// The loop stops before t reaches the fade time, so alpha is set to exactly 1 here; a time
		// of 0 skips straight to this line. fadeOutEndCb runs at full cover, before the fade back.
		_fadeSp.alpha = 1f;
		fadeOutEndCb?.Invoke();

		for (float t = 0; t < fadeInTime; t += Time.deltaTime)
		{
			_fadeSp.alpha = 1f - t / fadeInTime;
			yield return null;
		}
		_fadeSp.alpha = 0f;
		fadeInEndCb?.Invoke();
	}
}
