/*
 * Wraps a task and hides its failures: when the inner task finishes unsuccessfully, the wrapper
 * calls its Retry, and listeners hear only of a successful finish. Finished, Success, ErrorMessage
 * and Result read straight through to the inner task, so between attempts they can show an
 * unfinished or failed state. Callbacks registered after success run at once. The generic form
 * also notifies ITask<T> listeners, after the plain ones.
 */
using System;

namespace FenleNix
{
	class NoFailTask : ITask
	{
		private readonly ITask _task;

		private event Action<ITask> EventFinished;
		private bool _eventFinishedFired = false;

		public NoFailTask(ITask task)
		{
			_task = task;
			// This single subscription keeps the retry loop going only if the inner task raises
			// its finish callback again after each Retry.
			_task.NotifyWhenFinished(OnInternalTaskFinished);
		}

		#region Public methods

		public bool Finished { get { return _task.Finished; } }
		public bool Success { get { return _task.Success; } }
		public string ErrorMessage { get { return _task.ErrorMessage; } }

		/// <summary>
		/// Does nothing; restarts happen only internally after a failure.
		/// </summary>
		public void Retry()
		{
			// no fail task, what do we retry?
			return;
		}


		public ITask NotifyWhenFinished(Action<ITask> callback)
		{
			EventFinished += callback;
			if(_eventFinishedFired)
			{
				callback(this);
			}
			return this;
		}

		#endregion

		#region Event handlers

		private void OnInternalTaskFinished(ITask task)
		{
			if (!task.Success)
			{
				// A failed attempt is restarted rather than reported, so if it never succeeds,
				// listeners are never called.
				task.Retry();
			}
			else
				FireEventFinished();
		}

		#endregion


		#region Firing events

		private void FireEventFinished()
		{
			if (EventFinished != null)
				EventFinished(this);
			_eventFinishedFired = true;
		}

		#endregion
	}

	class NoFailTask<T> : ITask<T> where T : class
	{
		private readonly ITask<T> _task;

		private event Action<ITask> EventFinished;
		private event Action<ITask<T>> EventFinishedT;
		private bool _eventFinishedFired = false;

		public NoFailTask(ITask<T> task)
		{
			_task = task;
			_task.NotifyWhenFinished(OnInternalTaskFinished);
		}

		#region Public methods

		public bool Finished { get { return _task.Finished; } }
		public bool Success { get { return _task.Success; } }
		public string ErrorMessage { get { return _task.ErrorMessage; } }
		public T Result { get { return _task.Result; } }

		public void Retry()
		{
			// no fail task, what do we retry?
			return;
		}


		public ITask NotifyWhenFinished(Action<ITask> callback)
		{
			EventFinished += callback;
			if (_eventFinishedFired)
			{
				callback(this);
			}
			return this;
		}

		public ITask<T> NotifyWhenFinished(Action<ITask<T>> callback)
		{
			EventFinishedT += callback;
			if (_eventFinishedFired)
			{
				callback(this);
			}
			return this;
		}

		#endregion

		#region Event handlers

		private void OnInternalTaskFinished(ITask<T> task)
		{
			if (!task.Success)
			{
				task.Retry();
			}
			else
				FireEventFinished();
		}

		#endregion


		#region Firing events

		protected virtual void FireEventFinished()
		{
			if (EventFinished != null)
				EventFinished(this);
			if (EventFinishedT != null)
				EventFinishedT(this);
			_eventFinishedFired = true;
		}

		#endregion
	}
}
