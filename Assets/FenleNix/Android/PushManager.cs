/*
 * Android push manager that forwards calls to a native push object. Init, Subscribe and
 * Unsubscribe each wrap one native call in an AsyncTask whose proxy finishes the task when the
 * native side reports back. After Init succeeds, OnInitCompleted checks whether the app was
 * launched from a notification. If so, it hands that notification's JSON payload to the listener
 * as a string map.
 */
using System;
using System.Collections.Generic;
using FenleNix.Push;
using UnityEngine;
using FenleNix.fastJSON;

namespace FenleNix.Android
{
    /**
     * Android implementation 
     */
	class PushManager : IPushManager
	{
        readonly AndroidJavaObject _manager;
        IPushNotificationListener _listener;
        
        public PushManager(AndroidJavaObject manager)
        {
            _manager = manager;
        }
        
        public ITask Init(String senderId, IPushNotificationListener listener)
        {
            _listener = listener;
            AsyncTask task = new AsyncTask();
            task.Action = () => _manager.Call("init", senderId, new AsyncTaskListenerProxy(task));
            // OnInitCompleted runs when the task finishes, whether it succeeded or not, and
            // returns early on failure.
            task.NotifyWhenFinished(OnInitCompleted);
            return task.Start();
        }
        
        public ITask Subscribe(String channel)
        {
            AsyncTask task = new AsyncTask();
            task.Action = () => _manager.Call("subscribe", channel, new Push.SubscribeUnsubscribeListenerProxy(task));
            return task.Start();
        }
        
        public ITask Unsubscribe(String channel)
        {
            AsyncTask task = new AsyncTask();
            task.Action = () => _manager.Call("unsubscribe", channel, new Push.SubscribeUnsubscribeListenerProxy(task));
            return task.Start();
        }
        
        public String GetPushNotificationMessage()
        {
            return _manager.Call<String>("getPushNotificationMessage");
        }
        
        public Boolean WasStartedByPush()
        {
            return _manager.Call<Boolean>("wasStartedByPush");
        }
        
        public void OnInitCompleted(ITask task)
        {
            if (task.IsFailed())
                return;
            if(_listener != null && WasStartedByPush())
            {
                // The payload must be a JSON object; the cast to a dictionary fails for any other
                // top-level value.
                IDictionary<String, object> json = (IDictionary<String, object>) JSON.Instance.Parse(GetPushNotificationMessage());
                _listener.OnNotificationReceived(ConvertNotification(json));
            }
        }

        IDictionary<String, String> ConvertNotification(IDictionary<String, object> json) {
            IDictionary<String, String> result = new Dictionary<String, String>();
            foreach (KeyValuePair<string, object> entry in json) {
                // Every value is flattened with ToString, so a null value throws
                // NullReferenceException.
                result.Add(entry.Key, entry.Value.ToString());
            }
            return result;
        }
	}
}
