// Stand-ins for the outside services (ads, coupon page, remote settings, sharing, the game-link
// SDK and the sound output): each keeps what it was asked, so the game's calls can be seen.
using UnityEngine;

public class AdsCtrl
{
	public bool bannerShown;
	public void ShowBanner() => bannerShown = true;
	public void DestroyBanner() => bannerShown = false;
}

public class IgawCtrl
{
	public bool couponShown;
	public void ShowCoupon() => couponShown = true;
}

/// <summary>No server: a fetch is recorded and the settings stay as they are.</summary>
public class RemoteCtrl
{
	public bool fetchAsked;
	public void FetchAsync() => fetchAsked = true;
}

public class GameServiceCtrl
{
	public string sharedTitle;
	public string sharedMsg;
	public int sharedWidth;
	public int sharedHeight;

	public void ShareMedia(string title, string msg, Texture2D tex)
	{
		sharedTitle = title;
		sharedMsg = msg;
		sharedWidth = tex.width;
		sharedHeight = tex.height;
	}
}

public static class GLink
{
	public static bool isActive;
}

public static class SoundMgr
{
	public static int clickCount;
	public static void PlayClickSound() => ++clickCount;
}
