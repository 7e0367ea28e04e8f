using System;

namespace FenleNix
{
	/// <summary>
	/// Task which can return progress value (from 0.0 to 1.0)
	/// </summary>
	/// <typeparam name="T">Task result type</typeparam>
	public interface IProgressTask<T> : ITask<T>, ITask where T : class
	{
		/// <summary>
		/// Get execution progress (from 0.0 to 1.0. 
		/// 1.0 could be reported only when Finished is true)
		/// </summary>
		float Progress { get; }

		/// <summary>
		/// Register an action to perform when progress changes.
		/// The action will execute in the main thread.
		/// </summary>
		/// <param name="callback">The callback function</param>
		/// <returns>
		/// This task with added callback.
		/// The result of this method is often discarded.
		/// </returns>
		IProgressTask<T> NotifyProgressChanged(Action<IProgressTask<T>> callback);
	}

	/// <summary>
	/// Task which can return progress value (from 0.0 to 1.0)
	/// </summary>
	public interface IProgressTask : ITask
	{
		/// <summary>
		/// Get execution progress (from 0.0 to 1.0. 
		/// 1.0 could be reported only when Finished is true)
		/// </summary>
		float Progress { get; }

		/// <summary>
		/// Register an action to perform when progress changes.
		/// The action will execute in the main thread.
		/// </summary>
		/// <param name="callback">The callback function</param>
		/// <returns>
		/// This task with added callback.
		/// The result of this method is often discarded.
		/// </returns>
		IProgressTask NotifyProgressChanged(Action<IProgressTask> callback);
	}
}
