// Stand-in for Firebase's task helpers (Firebase.Extensions): a continuation run inside the frame loop.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation on the main thread, on the first frame after the task completes.</summary>
        public static Task ContinueWithOnMainThread<TTask>(this TTask task, Action<TTask> continuation) where TTask : Task
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => Engine.NextFrame(() =>
            {
                try { continuation(task); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            }));
            return done.Task;
        }
    }
}
