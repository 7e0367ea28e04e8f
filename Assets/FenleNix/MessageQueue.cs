/*
 * Main-thread dispatcher living on a GameObject kept across scene loads. Code on any thread posts
 * actions under a lock. Each Update drains the action queue, including actions posted while
 * draining, then moves next-frame actions into it so they run on a later Update, then raises
 * EventUpdate. It also relays pause, resume and quit to subscribers. CreateMessageQueue must be
 * called in play mode before Instance is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenleNix
{
	[HideInInspector]
	public class MessageQueue : MonoBehaviour
	{
		private static MessageQueue _instance;
		private static bool _applicationPaused;

		private event Action _eventPause;

		public event Action EventPause
		{
			add
			{
				this._eventPause += value;
			}
			remove
			{
				this._eventPause -= value;
			}
		}

		private event Action _eventResume;

		public event Action EventResume
		{
			add
			{
				this._eventResume += value;
			}
			remove
			{
				this._eventResume -= value;
			}
		}

		private event Action _eventDestroy;

		public event Action EventDestroy
		{
			add
			{
				this._eventDestroy += value;
			}
			remove
			{
				this._eventDestroy -= value;
			}
		}

		private event Action _eventUpdate;

		public event Action EventUpdate
		{
			add
			{
				this._eventUpdate += value;
			}
			remove
			{
				this._eventUpdate -= value;
			}
		}
		public static MessageQueue Instance
		{
			get
			{
				return MessageQueue._instance;
			}
		}

		public static bool ApplicationPaused
		{
			get
			{
				return MessageQueue._applicationPaused;
			}
		}

		private readonly Queue<Action> _actions = new Queue<Action>();
		private readonly Queue<Action> _nextFrame = new Queue<Action>();
		private readonly object _locker = new object();


		public void PostAction(Action action)
		{
			lock (_locker)
			{
				_actions.Enqueue(action);
			}
		}

		public void ScheduleNextFrame(Action action)
		{
			lock (_locker)
			{
				_nextFrame.Enqueue(action);
			}
		}




		public void Start()
		{
			Log.D("MessageQueue created");
			DontDestroyOnLoad(gameObject);
		}

		public void OnApplicationPause(bool pauseStatus)
		{
			MessageQueue._applicationPaused = pauseStatus;
			if (MessageQueue._applicationPaused)
			{
				if (_eventPause != null)
					_eventPause();
			}
			else
			{
				if (_eventResume != null)
					_eventResume();
			}
		}

		public void OnApplicationQuit()
		{
			if (_eventDestroy != null)
				_eventDestroy();
			Destroy(gameObject);
		}



		public void Update()
		{
			while (true)
			{
				Action action;

				lock (_locker)
				{
					// The lock is held only to dequeue, so other threads are not blocked while an
					// action runs, and actions posted during this loop still run before it ends.
					if (_actions.Count == 0) break;
					action = _actions.Dequeue();
				}

				action();
			}

			lock (_locker)
			{
				// Moved only after the drain, so a next-frame action never runs in the Update that
				// scheduled it, and an action that reschedules itself runs once per frame.
				while (_nextFrame.Count > 0)
					_actions.Enqueue(_nextFrame.Dequeue());
			}


			if (_eventUpdate != null)
				_eventUpdate();
		}


		public static void CreateMessageQueue()
		{
			if (!Application.isPlaying)
			{
				Log.E("CreateMessageQueue() called in editor mode!");
				return;
			}


			string name = "FenleNix.MessageQueue";
			GameObject gameobject = GameObject.Find(name);
			// Reuses an object of this name left by an earlier call, so repeat calls keep a single
			// queue object.
			if (!gameobject)
			{
				gameobject = new GameObject(name);
				_instance = gameobject.AddComponent<MessageQueue>();
			}
			else
			{
				// Retrieve the MessageQueue object. If it doesn't exist for some reason, add an MQ object.
				_instance = gameobject.GetComponent<MessageQueue>() ?? gameobject.AddComponent<MessageQueue>();
			}
		}
	}
}
