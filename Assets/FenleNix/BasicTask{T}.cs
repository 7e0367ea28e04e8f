/*
 * Extends BasicTask with a typed Result and a second event whose listeners receive the task as
 * ITask<T>, sharing the base lock and fired flag.
 */
using System;
using UnityEngine;

namespace FenleNix
{
    public class BasicTask<T> : BasicTask, ITask<T> where T : class
    {
        private event Action<ITask<T>> EventFinishedT;

        private T _result;

        public BasicTask()
        {
        }

        public BasicTask(Action action) : base(action)
        {
        }

        public T Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        public ITask<T> NotifyWhenFinished(Action<ITask<T>> callback)
        {
            lock (_locker)
            {
                EventFinishedT += callback;
                if (EventFinishedFired)
                {
                    callback(this);
                }
            }
            return this;
        }

        public ITask<T> FinishSuccessfully( T result )
        {
            lock (_locker)
            {
                // Result is stored before Finish posts the notification, so listeners can read it;
                // taking _locker again inside Finish works because Monitor locks are reentrant.
                Result = result;
                Finish(true, null);
            }
            return this;
        }

        /// <summary>
        /// Typed listeners run first, then the base call notifies untyped ones and sets the fired
        /// flag.
        /// </summary>
        protected override void FireEventFinished()
        {
            var listeners = EventFinishedT;
            if (listeners != null)
            {
                listeners(this);
            }
            base.FireEventFinished();
        }
    }
}
