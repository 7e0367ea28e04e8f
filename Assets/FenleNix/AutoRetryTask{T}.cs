using System;

namespace FenleNix
{
    /// <summary>
    /// Wrapper class that handles task retrying <see cref="ITask"/>.
    /// </summary>
    internal class AutoRetryTask<T> : ITask<T> where T : class
    {
        /// <summary>
        /// -1 means retry until success. Other negative counts report the failure at once without
        /// retrying.
        /// </summary>
        private const int Infinity = -1;

        private readonly ITask<T> _task;
        private event Action<ITask> _eventFinished;
        private event Action<ITask<T>> _eventFinishedT;
        private int _retryCount;
        private bool _eventFinishedFired = false;

        /// <summary>
        /// Creates an instance of <see cref="AutoRetryTask"/>
        /// </summary>
        /// <param name="task">Task to retry</param>
        /// <param name="retryCount">Number of times a task is to be retried.</param>
        public AutoRetryTask(ITask<T> task, int retryCount)
        {
            _task = task;
            _retryCount = retryCount;
            // _retryCount is set first because subscribing can call OnInternalTaskFinished
            // straight away when the inner task is already finished.
            _task.NotifyWhenFinished(OnInternalTaskFinished);
        }

        /// <summary>
        /// Creates an instance of a task that is to be retries infinitely (until it succeeds).
        /// </summary>
        /// <param name="task">Task to retry</param>
        public AutoRetryTask(ITask<T> task) : this(task, Infinity)
        {
        }

        /// <summary>
        /// <see cref="ITask.Finished"/>
        /// </summary>
        public bool Finished
        {
            // Becomes true on success or when a finite count reaches zero. With Infinity, only
            // success makes it true.
            get { return _task.Success || _retryCount == 0; }
        }

        /// <summary>
        /// <see cref="ITask.Success"/>
        /// </summary>
        public bool Success
        {
            get { return _task.Success; }
        }

        /// <summary>
        /// <see cref="ITask.ErrorMessage"/>
        /// </summary>
        public string ErrorMessage
        {
            get { return _task.ErrorMessage; }
        }

        /// <summary>
        /// <see cref="ITask.Result"/>
        /// </summary>
        public T Result
        {
            get { return _task.Result; }
        }

        /// <summary>
        /// <see cref="ITask.Retry()"/>
        /// </summary>
        public void Retry()
        {
            _task.Retry();
        }

        /// <summary>
        /// <see cref="ITask.NotifyWhenFinished(System.Action{ITask})"/>
        /// </summary>
        public ITask NotifyWhenFinished(Action<ITask> callback)
        {
            // Untyped subscribers are called at once if the event already fired, and are kept for
            // any later firing.
            _eventFinished += callback;
            if( _eventFinishedFired )
            {
                callback(this);
            }
            return this;
        }

        /// <summary>
        /// <see cref="ITask.NotifyWhenFinished(System.Action{ITask})"/>
        /// </summary>
        public ITask<T> NotifyWhenFinished(Action<ITask<T>> callback)
        {
            // Same rule for typed subscribers. They are kept in a separate event from untyped
            // ones.
            _eventFinishedT += callback;
            if( _eventFinishedFired )
            {
                callback(this);
            }
            return this;
        }

        //////////////////////
        // Private methods
        //////////////////////

        private void OnInternalTaskFinished(ITask<T> task)
        {
            if (!task.Success)
            {
                // Each failed run costs one retry. For example, a count of 3 allows four runs in
                // total.
                if (_retryCount > 0)
                {
                    _retryCount--;
                    task.Retry();
                    return;
                }
                else if (_retryCount == Infinity)
                {
                    task.Retry();
                    return;
                }
            }
            // Listeners learn the outcome only here, never after an intermediate failure.
            FireEventFinished();
        }

        protected virtual void FireEventFinished()
        {
            // Untyped listeners are called before typed ones.
            var listeners = _eventFinished;
            if (listeners != null)
            {
                listeners(this);
            }
            
            var typedListeners = _eventFinishedT;
            if (typedListeners != null)
            {
                typedListeners(this);
            }
            // The flag is set after both listener sets have run.
            _eventFinishedFired = true;
        }
    }
}
