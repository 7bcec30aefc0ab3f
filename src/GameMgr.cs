/*
 * GameMgr holds game-wide state and runs a deferred event bus. Callers push EventMsg objects, and
 * each frame's Update hands them, oldest first, to the delegate registered for their type. A
 * type's listeners are combined into one multicast delegate, so they run in registration order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void VoidCallback();

public enum GameEventType
{
	kUpdateBattleMsgUiEvt,
	kUpdateEndBattleMsgUiEvt,
	kUpdateStageUiEvt,
	kUpdateGoldUiEvt,
	kActivateQuestMarkEvt,
	kDeactivateQuestMarkEvt,
	kUpdateWaitUiEvt,
}

public class EventMsg
{
	public GameEventType _evtType;
	/// <summary>
	/// Values are boxed, so a listener must cast each one back to the type its sender stored.
	/// </summary>
	public Dictionary<string, object> _params = new Dictionary<string, object>();

	public EventMsg(GameEventType evtType)
	{
		_evtType = evtType;
	}
}

/// <summary>
/// The scene's object of type T; where the scene has none, one is made on a new GameObject.
/// </summary>
public static class DontDestroySingleton<T> where T : Component
{
	public static T Instance => UnityEngine.Object.FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
}

/// <summary>
/// Holds the game's state and services, and hands queued event messages to their listeners in
/// Update.
/// </summary>
public class GameMgr : MonoBehaviour
{
	public LangType langType;
	public GameInfo gameInfo = new GameInfo();
	public AdsCtrl adsCtrl = new AdsCtrl();
	public IgawCtrl igawCtrl = new IgawCtrl();
	public RemoteCtrl remoteCtrl = new RemoteCtrl();
	public GameServiceCtrl gameServiceCtrl = new GameServiceCtrl();
	public BattleStateMgr battleStateMgr = new BattleStateMgr();
	public CharacterMgr characterMgr = new CharacterMgr();

	private Dictionary<GameEventType, Action<EventMsg>> _listeners = new Dictionary<GameEventType, Action<EventMsg>>();
	private Queue<EventMsg> _eventMsgs = new Queue<EventMsg>();

	public void RegisterEventListener(GameEventType evtType, Action<EventMsg> listener)
	{
		// Registering the same listener twice adds it twice, so it then runs twice per message.
		_listeners[evtType] = _listeners.GetValueOrDefault(evtType) + listener;
	}

	public void UnregisterEventListener(GameEventType evtType, Action<EventMsg> listener)
	{
		// Removes one occurrence; once none remain the stored value is null, which Update skips.
		_listeners[evtType] = _listeners.GetValueOrDefault(evtType) - listener;
	}

	public void PushEventMsg(EventMsg evtMsg)
	{
		_eventMsgs.Enqueue(evtMsg);
	}

	void Update()
	{
		// Messages that a listener pushes during this loop are handled in the same frame.
		while (_eventMsgs.Count > 0)
		{
			var evtMsg = _eventMsgs.Dequeue();
			_listeners.GetValueOrDefault(evtMsg._evtType)?.Invoke(evtMsg);
		}
	}
}
