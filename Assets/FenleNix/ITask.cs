using System;

namespace FenleNix
{
	/// <summary>
	/// A task with parameters
	/// </summary>
  public interface ITask<T> : ITask where T : class
  {
    /// <summary>returns task execution result on task completion, null otherwise</summary>
    T Result { get; }

    // helper methods to not require ITask casting
    ITask<T> NotifyWhenFinished(Action<ITask<T>> callback);
  }

	/// <summary>
	/// Represents a task that can be started immediately or later by calling Retry()
	/// </summary>
  public interface ITask
  {
    /// <summary>returns true on task completion with either success or failure</summary>
    bool Finished { get; }

    /// <summary>returns true if the task completed successfully, should only be used after Finished was triggered</summary>
    bool Success { get; }

    /// <summary>returns error message if task failed execution, null otherwise</summary>
    string ErrorMessage { get; }

		/// <summary>Restart this same task from the beginning (also may be used to start the task in the first place)</summary>
    void Retry();

		/// <summary>Registers a callback called when the task completes</summary>
    ITask NotifyWhenFinished(Action<ITask> callback);
  }



	public static class TaskExtensions
  {
    /// <summary>
    /// Returns false while the task is still running. A task counts as failed only once it has
    /// finished.
    /// </summary>
    public static bool IsFailed(this ITask task)
    {
      return task.Finished && !task.Success;
    }

	  /// <summary>Returns a task which if fails to perform some operation (ex. if networking fails), retries the original task until it succeeds.</summary>
    public static ITask RetryIfFailed(this ITask task)
    {
      return new AutoRetryTask(task);
    }
    public static ITask<T> RetryIfFailed<T>(this ITask<T> task) where T : class
    {
      return new AutoRetryTask<T>(task);
    }

    /// <summary>
    /// times limits how many retries are attempted, unlike the unlimited overload.
    /// </summary>
    public static ITask RetryIfFailed(this ITask task, int times)
    {
      return new AutoRetryTask(task, times);
    }
    public static ITask<T> RetryIfFailed<T>(this ITask<T> task, int times) where T : class
    {
      return new AutoRetryTask<T>(task, times);
    }
  }
}
