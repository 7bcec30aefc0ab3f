// Stand-in for the NGUI toolkit: the widgets the game sets, holding their state. Nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width;
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UIRoot : MonoBehaviour { }

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UIScrollView : MonoBehaviour
{
	public Action onDragFinished;
	public void ResetPosition() => transform.localPosition = new Vector3(0, 0, 0);
}

/// <summary>Child row i stands for realIndex -i; rows from minIndex to maxIndex show and are handed on, the others hide.</summary>
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public OnInitializeItem onInitializeItem;
	public int minIndex;
	public int maxIndex;

	public void SortBasedOnScrollMovement()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			var go = transform.GetChild(i).gameObject;
			var shown = minIndex <= -i && -i <= maxIndex;
			go.SetActive(shown);
			if (shown)
				onInitializeItem?.Invoke(go, i, -i);
		}
	}
}

public static class NGUITools
{
	public static void SetActiveSelf(GameObject go, bool state) => go.SetActive(state);
}
