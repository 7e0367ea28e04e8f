/*
 * Represents a task that has already failed with a given message: it is always finished, never
 * successful, and WaitUntilFinished returns at once.
 */
using System;

namespace FenleNix.Impl
{
    public class FailedTask : ITask
    {
        private event Action<ITask> EventFinished;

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
        /// Retry runs nothing; it only notifies the stored callbacks again with the same failure.
        /// </summary>
        public void Retry()
        {
            FireEventFinished();
        }

        public ITask NotifyWhenFinished(Action<ITask> callback)
        {
            // Callbacks are called immediately and then kept, so each one runs once on
            // registration and again on every Retry.
            callback(this);
            EventFinished += callback;
            return this;
        }

        public ITask WaitUntilFinished()
        {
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
        }
    }
}
