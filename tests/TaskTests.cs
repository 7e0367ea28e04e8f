/*
 * Covers the task and main-thread plumbing the SDK's asynchronous calls rest on: BasicTask
 * completion and listener dispatch, failed tasks, retry and no-fail wrappers, and the
 * MessageQueue's posted work and lifecycle events. Time advances only through EngineHost frame
 * calls on the test thread. Several tests set DeltaTime to 1, so the 30 second retry delay is
 * counted as 30 frames.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Example;
using FenleNix;
using FenleNix.Impl;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TaskTests
    {
        public TaskTests()
        {
            Boot.NewDevice();
            Boot.StartSdk();
        }

        [Fact]
        public void ListenersRunOnTheMainThreadAndLateListenersAtOnce()
        {
            var task = new BasicTask<string>();
            var calls = new List<string>();
            int mainThread = Thread.CurrentThread.ManagedThreadId, listenerThread = 0;
            task.NotifyWhenFinished((ITask t) => calls.Add("untyped"));
            // The typed listener is registered after the untyped one, yet the expected call order
            // below has it run first.
            task.NotifyWhenFinished((ITask<string> t) => { calls.Add("typed " + t.Result); listenerThread = Thread.CurrentThread.ManagedThreadId; });
            var worker = new Thread(() => task.FinishSuccessfully("done"));
            worker.Start();
            // WaitUntilFinished returns once the worker has finished the task. A second call from
            // a thread-pool task must also return within 2000 ms.
            task.WaitUntilFinished();
            Assert.True(System.Threading.Tasks.Task.Run(() => task.WaitUntilFinished()).Wait(2000));
            Assert.True(task.Finished && task.Success);
            // Finishing on the worker does not call the listeners. They wait for the next frame
            // and then run on the test thread.
            Assert.Empty(calls);
            EngineHost.RunFrame();
            Assert.Equal(new[] { "typed done", "untyped" }, calls);
            Assert.Equal(mainThread, listenerThread);
            // A listener added after the task has finished runs immediately, without waiting for a
            // frame.
            task.NotifyWhenFinished(t => calls.Add("late"));
            Assert.Equal("late", calls[2]);
        }

        [Fact]
        public void FailedTasksAreFinishedAtOnce()
        {
            ITask failed = new FailedTask("broken");
            string message = null;
            failed.NotifyWhenFinished(t => message = t.ErrorMessage);
            // A FailedTask is finished from construction, so NotifyWhenFinished runs the listener
            // at once.
            Assert.Equal("broken", message);
            Assert.True(failed.IsFailed());
            var typed = new FailedTask<string>("typed");
            typed.NotifyWhenFinished((ITask<string> t) => message = t.ErrorMessage + t.Result);
            // The failed typed task's Result adds nothing to the concatenation, so the listener
            // sees just the message.
            Assert.Equal("typed", message);
        }

        private static BasicTask FailingTask(int failures, List<int> runs)
        {
            BasicTask task = null;
            // The closure refers to task itself, which is why the variable is declared null first.
            // Each run logs its frame and succeeds only once the run count exceeds failures. For
            // example, failures = 1 fails run 1 and succeeds on run 2.
            task = new BasicTask(() => { runs.Add(Time.frameCount); task.Finish(runs.Count > failures, "run " + runs.Count); });
            return task;
        }

        [Fact]
        public void RetryIfFailedRetriesEveryThirtySecondsUpToItsLimit()
        {
            // At 1 s per frame, the 30 s retry gap is 30 frames.
            EngineHost.DeltaTime = 1f;
            var runs = new List<int>();
            var limited = FailingTask(10, runs);
            limited.Start();
            var retried = limited.RetryIfFailed(2);
            bool fired = false;
            retried.NotifyWhenFinished(t => fired = true);
            EngineHost.RunFrames(200);
            // RetryIfFailed(2) allows two retries after the first run, giving 3 runs. All of them
            // fail, since 10 failures are configured, so the wrapper ends failed with the last
            // run's message.
            Assert.Equal(3, runs.Count);
            Assert.True(runs[1] - runs[0] >= 30);
            Assert.True(fired && retried.Finished && !retried.Success);
            Assert.Equal("run 3", retried.ErrorMessage);

            var unlimitedRuns = new List<int>();
            var unlimited = FailingTask(4, unlimitedRuns);
            unlimited.Start();
            var untilSuccess = unlimited.RetryIfFailed();
            EngineHost.RunFrames(200);
            // Without a limit, retries continue until run 5, the first with a count above 4. Four
            // 30-frame gaps fit within 200 frames.
            Assert.Equal(5, unlimitedRuns.Count);
            Assert.True(untilSuccess.Finished && untilSuccess.Success);
        }

        [Fact]
        public void RetryOnAnAutoRetryTaskStartsTheWrappedTask()
        {
            EngineHost.DeltaTime = 1f;
            var runs = new List<int>();
            var retried = FailingTask(0, runs).RetryIfFailed(2);
            // Retry on the wrapper starts the wrapped task, which was never started. With failures
            // = 0 the first run succeeds, so there is exactly one run.
            retried.Retry();
            EngineHost.RunFrames(40);
            Assert.Single(runs);
            Assert.True(retried.Finished && retried.Success);
        }

        [Fact]
        public void NoFailTaskFinishesOnlyOnSuccess()
        {
            EngineHost.DeltaTime = 1f;
            var runs = new List<int>();
            var inner = FailingTask(1, runs);
            inner.Start();
            var task = new NoFailTask(inner);
            bool fired = false;
            task.NotifyWhenFinished(t => fired = true);
            EngineHost.RunFrames(5);
            // After 5 frames the first run has failed, but NoFailTask reports nothing. Within the
            // next 40 frames the 30-frame retry succeeds and the listener fires.
            Assert.False(fired);
            EngineHost.RunFrames(40);
            Assert.True(fired && task.Success);
            Assert.Equal(2, runs.Count);
        }

        [Fact]
        public void MessageQueueRunsPostedWorkAndLifecycleEvents()
        {
            var queue = MessageQueue.Instance;
            var order = new List<string>();
            // Posted actions run in the next frame, and so does an action posted from inside one.
            // They run before the update handler. Work from ScheduleNextFrame waits one frame
            // longer.
            queue.ScheduleNextFrame(() => order.Add("next frame"));
            queue.PostAction(() => { order.Add("posted"); queue.PostAction(() => order.Add("posted by posted")); });
            Action update = () => order.Add("update");
            queue.EventUpdate += update;
            EngineHost.RunFrame();
            Assert.Equal(new[] { "posted", "posted by posted", "update" }, order);
            EngineHost.RunFrame();
            Assert.Equal("next frame", order[3]);
            queue.EventUpdate -= update;

            queue.EventPause += () => order.Add("pause");
            queue.EventResume += () => order.Add("resume");
            queue.EventDestroy += () => order.Add("destroy");
            EngineHost.Pause();
            Assert.True(MessageQueue.ApplicationPaused);
            EngineHost.Resume();
            EngineHost.Quit();
            Assert.Equal(new[] { "pause", "resume", "destroy" }, order.GetRange(order.Count - 3, 3));
            // Pause, resume and destroy handlers run in that order. After Quit, the instance
            // expression converts to false.
            Assert.False(MessageQueue.Instance);
        }
    }
}
