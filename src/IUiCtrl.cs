/*
 * Base MonoBehaviour that ties event registration to Unity's lifecycle: Start calls Init, which
 * registers the events, and OnDestroy calls Uninit, which unregisters them.
 */
using UnityEngine;

public class IUiCtrl : MonoBehaviour
{
	private bool _inited = false;

	protected virtual void RegisterEvent() { }
	protected virtual void UnregisterEvent() { }
	protected virtual void Start() { Init(); }
	protected virtual void OnDestroy() { Uninit(); }

	public virtual void Init()
	{
		_inited = true;
		RegisterEvent();
	}

	public virtual void Uninit()
	{
		UnregisterEvent();
	}

	public virtual void OnClickBackBt()
	{ }
}
