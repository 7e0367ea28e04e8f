namespace FenleNix
{
	/**
	 * Task which can be succeeded or failed by 
	 * calling methods implemented from IAsyncTaskListener
	 */
	class AsyncTask : BasicTask, IAsyncTaskListener
	{
		#region IAsyncTaskListener

		/// <summary>
		/// Called by the Java side through AsyncTaskListenerProxy, which posts it to MessageQueue,
		/// so the task finishes on the queue's thread rather than the JNI thread.
		/// </summary>
		public void OnTaskSucceeded ()
		{
			FinishSuccessfully ();
		}

		public void OnTaskFailed (string errorMessage)
		{
			Finish (false, errorMessage);
		}

		#endregion
	}
}
