using System.Collections.Generic;
using System.Timers;
using FenleNix.Push;

namespace FenleNix.Default {
	/// <summary>
	/// Handles requests to server for push subscription/unsubscription
	/// </summary>
	internal class PushManagerStub : IPushManager {
		/// <summary>
		/// Delay for push to server action, just for demo.
		/// </summary>
		private const int Latency = 1500;

		// Just for demonstration and manual test that async nature
		private Timer _timer;
		private Timer _subscribeTimer;
		private Timer _unsubscribeTimer;
		private BasicTask _initTask;
		// ReSharper disable InconsistentNaming
		private readonly IList<BasicTask> _subscribeTasks = new List<BasicTask>();
		private readonly IList<BasicTask> _unsubscribeTasks = new List<BasicTask>();
		// ReSharper enable InconsistentNaming

		/// <summary>
		/// Sends push token to server to save.
		/// </summary>
		/// <param name="senderId">Google cloud messaging project number (optional).</param>
		/// <param name="listener">New push messages receiver.</param>
		public ITask Init(string senderId, IPushNotificationListener listener) {
			var task = new BasicTask();
			// Each call gets its own timer, so overlapping calls finish independently; the lambda
			// captures both the task and the timer so the handler can dispose of it.
			var timer = new Timer(Latency);
			timer.Elapsed += (s, a) => FinishTask(task, timer);
			timer.Start();
			return task;
		}

		/// <summary>
		/// Subscribes current device to channel.
		/// </summary>
		/// <param name="channel">Channel identifier.</param>
		public ITask Subscribe(string channel) {
			var task = new BasicTask();
			// The pending lists are touched from the caller's thread and from timer threads, so
			// each is locked.
			lock (_subscribeTasks) _subscribeTasks.Add(task);
			var timer = new Timer(Latency);
			timer.Elapsed += (s, a) => FinishSubscribe(task, timer);
			timer.Start();
			return task;
		}

		/// <summary>
		/// Unsubscribes current device from channel.
		/// </summary>
		/// <param name="channel">Channel identifier.</param>
		public ITask Unsubscribe(string channel) {
			var task = new BasicTask();
			lock (_unsubscribeTasks) _unsubscribeTasks.Add(task);
			var timer = new Timer(Latency);
			timer.Elapsed += (s, a) => FinishUnsubscribe(task, timer);
			timer.Start();
			return task;
		}

		/// <summary>
		/// Runs on a System.Timers thread pool thread, so the network check blocks there rather
		/// than on Unity's main thread; the result is posted back through MessageQueue.
		/// </summary>
		private void FinishTask(BasicTask task, Timer timer) {
			// Disposing first stops this timer from firing again, since System.Timers.Timer
			// repeats by default.
			timer.Dispose();
			if (SdkUtilsStandalone.IsNetworkAvailable())
				MessageQueue.Instance.PostAction(() => task.FinishSuccessfully());
			else
				MessageQueue.Instance.PostAction(() => task.Finish(false, "Network not available"));
		}

		/// <summary>
		/// The task leaves the pending list only after its completion has been posted, not after
		/// the caller's callback has run.
		/// </summary>
		private void FinishSubscribe(BasicTask task, Timer timer) {
			FinishTask(task, timer);
			lock (_subscribeTasks) _subscribeTasks.Remove(task);
		}

		private void FinishUnsubscribe(BasicTask task, Timer timer) {
			FinishTask(task, timer);
			lock (_unsubscribeTasks) _unsubscribeTasks.Remove(task);
		}
	}
}
