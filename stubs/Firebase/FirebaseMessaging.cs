// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): topics, a registration token, and messages a test delivers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string From { get; internal set; }
        public IDictionary<string, string> Data { get; internal set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    /// <summary>
    /// Subscriptions succeed at once (completed tasks) and are kept. Each TokenReceived handler is given the
    /// registration token once, on the first frame after it subscribed (handlers may subscribe from a task
    /// thread; the token is handed over inside the frame loop). A test delivers messages with Deliver.
    /// Safe to call from task threads.
    /// </summary>
    public static class FirebaseMessaging
    {
        static readonly object s_Lock = new object();
        static EventHandler<TokenReceivedEventArgs> s_TokenReceived;
        static EventHandler<MessageReceivedEventArgs> s_MessageReceived;
        static List<string> s_Topics = new List<string>();   // not readonly: a fresh app (the tests' reset) starts with none

        /// <summary>Test hook: the registration token this device is given.</summary>
        public static string StandInToken = "standin-fcm-token-1";

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                lock (s_Lock) s_TokenReceived += value;
                Engine.NextFrame(() => { if (s_TokenReceived != null && Array.IndexOf(s_TokenReceived.GetInvocationList(), value) >= 0) value(null, new TokenReceivedEventArgs(StandInToken)); });
            }
            remove { lock (s_Lock) s_TokenReceived -= value; }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add { lock (s_Lock) s_MessageReceived += value; }
            remove { lock (s_Lock) s_MessageReceived -= value; }
        }

        public static Task SubscribeAsync(string topic)
        {
            lock (s_Lock) if (!s_Topics.Contains(topic)) s_Topics.Add(topic);
            return Task.CompletedTask;
        }

        public static Task UnsubscribeAsync(string topic)
        {
            lock (s_Lock) s_Topics.Remove(topic);
            return Task.CompletedTask;
        }

        /// <summary>Test hook: the topics this device is subscribed to, in the order joined.</summary>
        public static string[] SubscribedTopics { get { lock (s_Lock) return s_Topics.ToArray(); } }

        /// <summary>Test hook: a message arrives now; every MessageReceived handler gets it (an exception in one is logged).</summary>
        public static void Deliver(string from, IDictionary<string, string> data)
        {
            EventHandler<MessageReceivedEventArgs> handlers;
            lock (s_Lock) handlers = s_MessageReceived;
            if (handlers == null) return;
            var args = new MessageReceivedEventArgs(new FirebaseMessage { From = from, Data = new Dictionary<string, string>(data) });
            foreach (EventHandler<MessageReceivedEventArgs> handler in handlers.GetInvocationList())
            {
                try { handler(null, args); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>Test hook: forgets handlers, topics and the token (a fresh install).</summary>
        public static void Reset()
        {
            lock (s_Lock)
            {
                s_TokenReceived = null; s_MessageReceived = null;
                s_Topics.Clear();
            }
            StandInToken = "standin-fcm-token-1";
        }
    }
}
