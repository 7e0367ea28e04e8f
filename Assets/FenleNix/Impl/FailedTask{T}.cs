/*
 * Typed counterpart of FailedTask: a task already finished and failed with a fixed message, whose
 * Result is always null, and which keeps untyped and typed callbacks in separate events. Each
 * registration calls its callback at once, and Retry re-notifies both groups without doing any
 * work.
 */
using System;

namespace FenleNix.Impl
{
    public class FailedTask<T> : ITask<T> where T : class
    {
        private event Action<ITask> EventFinished;
        private event Action<ITask<T>> EventFinishedT;

        public FailedTask( string errorMessage )
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// <see cref="ITask.Finished"/>
        /// </summary>
        public bool Finished
        {
            get { return true; }
        }

        /// <summary>
        /// <see cref="ITask.Success"/>
        /// </summary>
        public bool Success
        {
            get { return false; }
        }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// <see cref="ITask.Result"/>
        /// </summary>
        public T Result
        {
            get { return null; }
        }

        public void Retry()
        {
            FireEventFinished();
        }

        public ITask NotifyWhenFinished(Action<ITask> callback)
        {
            callback(this);
            EventFinished += callback;
            return this;
        }

        /// <summary>
        /// The typed overload behaves like the untyped one but adds to EventFinishedT, so a
        /// callback registered through both overloads is called once per overload.
        /// </summary>
        public ITask<T> NotifyWhenFinished(Action<ITask<T>> callback)
        {
            callback(this);
            EventFinishedT += callback;
            return this;
        }

        /// <summary>
        /// Fires EventFinished
        /// </summary>
        private void FireEventFinished()
        {
            var listeners = EventFinished;
            if (listeners != null)
            {
                listeners(this);
            }
            
            // Untyped callbacks are notified before typed ones.
            var typedListeners = EventFinishedT;
            if (typedListeners != null)
            {
                typedListeners(this);
            }
        }

        public ITask WaitUntilFinished()
        {
            return this;
        }
    }
}
