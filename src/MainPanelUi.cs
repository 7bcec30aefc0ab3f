/*
 * Base class for the tab panels that GameUiCtrl switches between. OpenUi and CloseUi change _go,
 * the event listeners and _opened together.
 */
using UnityEngine;

public class MainPanelUi : MonoBehaviour
{
	public GameObject _go;

	protected GameUiCtrl _owner;
	protected bool _opened = false;

	public void Init(GameUiCtrl uiCtrl)
	{
		_owner = uiCtrl;
	}

	public virtual void OpenUi()
	{
		// Open returns early only when the panel is both active and already opened, so listeners
		// are not registered twice.
		if (_go.activeSelf && _opened == true)
			return;

		RegisterEventListener();
		_go.SetActive(true);
		Refresh();
		_opened = true;
	}

	public virtual void CloseUi(MainMenuType activeMenu)
	{
		if (!_go.activeSelf && !_opened)
			return;

		UnregisterEventListener();
		_go.SetActive(false);
		_opened = false;
	}

	public virtual void RegisterEventListener()
	{
	}

	public virtual void UnregisterEventListener()
	{
	}

	public virtual void Refresh()
	{
	}
}
