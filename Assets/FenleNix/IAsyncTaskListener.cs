namespace FenleNix {
	/// <summary>
	/// Exactly one of these is expected per task.
	/// </summary>
	public interface IAsyncTaskListener {
		// Called when the task was successful.
		void OnTaskSucceeded ();
		
		// Called when something went wrong. An error message is included in the parameter.
		void OnTaskFailed (string errorMessage);
	}
}
