using System;

namespace FenleNix
{
    /// <summary>
    /// Wrapper class that handles task retrying <see cref="ITask"/>.
    /// </summary>
    internal class AutoRetryTask : ITask
    {
        /// <summary>
        /// -1 means retry without limit until the inner task succeeds. Any other negative count
        /// never retries, and Finished then stays false unless the task succeeded.
        /// </summary>
        private const int Infinity = -1;

        private readonly ITask _task;
        private event Action<ITask> _eventFinished;
        private int _retryCount;
        private bool _eventFinishedFired = false;

        /// <summary>
        /// Creates an instance of <see cref="AutoRetryTask"/>
        /// </summary>
        /// <param name="task">Task to retry</param>
        /// <param name="retryCount">Number of times a task is to be retried.</param>
        public AutoRetryTask(ITask task, int retryCount)
        {
            _task = task;
            _retryCount = retryCount;
            // The count must be set before subscribing, because a task that has already finished
            // may call OnInternalTaskFinished right here inside the constructor.
            _task.NotifyWhenFinished(OnInternalTaskFinished);
        }

        /// <summary>
        /// Creates an instance of a task that is to be retries infinitely (until it succeeds).
        /// </summary>
        /// <param name="task">Task to retry</param>
        public AutoRetryTask(ITask task) : this(task, Infinity)
        {
        }

        /// <summary>
        /// <see cref="ITask.Finished"/>
        /// </summary>
        public bool Finished
        {
            // With Infinity the count never reaches zero, so Finished turns true only on success.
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
            // A late subscriber is called at once and also kept, so it is called again if the
            // event fires later.
            _eventFinished += callback;
            if( _eventFinishedFired )
            {
                callback(this);
            }
            return this;
        }

        //////////////////////
        // Private methods
        //////////////////////
        private void OnInternalTaskFinished(ITask task)
        {
            // Each failed run uses one retry, so a count of 2 allows up to three runs before the
            // failure is reported.
            if (!task.Success)
            {
                if (_retryCount == Infinity)
                {
                    task.Retry();
                    return;
                }
                else if (_retryCount > 0)
                {
                    _retryCount--;
                    task.Retry();
                    return;
                }
            }
            // Reached on success, or on failure once the retry budget is spent.
            FireEventFinished();
        }

        private void FireEventFinished()
        {
            var listeners = _eventFinished;
            if (listeners != null)
            {
                listeners(this);
            }
            // The flag is set only after the listeners have run.
            _eventFinishedFired = true;
        }
    }
}
