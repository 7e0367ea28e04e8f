/*
 * Runs an Action as a task whose outcome is reported later through Finish, and lets callers either
 * subscribe to completion or block on it. State changes happen under _locker, but listeners are
 * invoked through MessageQueue posts and outside that lock, while the ManualResetEvent mirrors
 * completion for blocking waits. Retry either re-announces a success or, after a frame-by-frame
 * countdown, clears all state and runs the action again.
 */
using System;
using System.Threading;
using UnityEngine;

namespace FenleNix
{
    public class BasicTask : ITask
    {
        private event Action<ITask> EventFinished;

        private Action _action;
        private bool _finished;
        private bool _success;
        private string _errorMessage;

        /// <summary>
        /// Signalled by Finish so that WaitUntilFinished can block until completion; it stays set
        /// for every later wait until Retry resets it.
        /// </summary>
        private ManualResetEvent _event = new ManualResetEvent(false);
        protected readonly object _locker = new object();
        private bool _eventFinishedFired = false;

        public BasicTask(Action action)
        {
            Action = action;
        }

        public BasicTask()
        {
        }

        public Action Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public bool Finished
        {
            get { return _finished; }
            private set { _finished = value; }
        }

        public bool Success
        {
            get { return _success; }
            private set { _success = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { _errorMessage = value; }
        }

        public void Retry()
        {
            Retry(30f);
        }

        /// <summary>
        /// Retry after <paramref name="waitSeconds"/>
        /// </summary>
        /// <param name="waitSeconds"></param>
        public virtual void Retry(float waitSeconds)
        {
            // The wait counts down one frame at a time by subtracting each frame's Time.deltaTime;
            // at a steady 0.02 s per frame, Retry(30f) re-enters itself for about 1500 frames
            // before acting.
            if (waitSeconds > 0)
            {
                MessageQueue.Instance.ScheduleNextFrame(() => Retry(waitSeconds - Time.deltaTime));
            }
            else if (Success)
            {
                // A task that already succeeded is not rerun; its listeners are notified again and
                // any waits are released.
                lock (_locker)
                {
                    MessageQueue.Instance.PostAction(() => FireEventFinished());
                    _event.Set();
                }
            }
            else
            {
                // For a failed or unfinished task, every result field and the fired flag are
                // cleared before Start, so late subscribers wait for the new run instead of being
                // called with the old outcome.
                lock (_locker)
                {
                    Finished = false;
                    Success = false;
                    ErrorMessage = null;
                    _eventFinishedFired = false;
                    _event.Reset();
                    Start();
                }
            }
        }

        public ITask NotifyWhenFinished(Action<ITask> callback)
        {
            lock (_locker)
            {
                // A callback added after the event has fired is called at once, still inside the
                // lock, and stays subscribed, so a later re-fire calls it again.
                EventFinished += callback;
                if (_eventFinishedFired)
                {
                    callback(this);
                }
            }
            return this;
        }

        public ITask WaitUntilFinished()
        {
            _event.WaitOne();
            return this;
        }

        /// <summary>
        /// Start only invokes Action; nothing marks the task finished until Finish or
        /// FinishSuccessfully is called, so WaitUntilFinished blocks until then.
        /// </summary>
        public virtual ITask Start()
        {
            Action();
            return this;
        }

        public ITask Finish(bool success, string errorMessage)
        {
            lock (_locker)
            {
                Finished = true;
                Success = success;
                ErrorMessage = errorMessage;
                // This is done to avoid calling event handlers from inside a lock (_locker)
                MessageQueue.Instance.PostAction(() => FireEventFinished());
                _event.Set();
            }
            return this;
        }

        public ITask FinishSuccessfully()
        {
            return Finish(true, null);
        }

        public static ITask Start(Action action)
        {
            return new BasicTask(action).Start();
        }

        protected bool EventFinishedFired
        {
            get { return _eventFinishedFired; }
        }

        protected virtual void FireEventFinished()
        {
            Action<ITask> listeners;
            lock (_locker)
            {
                listeners = EventFinished;
                // The flag is set with the snapshot, so a callback added after it is called at once.
                _eventFinishedFired = true;
            }
            if (listeners != null)
            {
                listeners(this);
            }
        }
    }
}
