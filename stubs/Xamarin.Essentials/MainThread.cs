// Stand-in for Xamarin.Essentials (MainThread): runs work on the main thread through Xamarin.Forms'
// Device.BeginInvokeOnMainThread, which the Forms platform stand-in routes onto the main looper.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Runs code on the main (UI) thread.
    /// </summary>
    public static class MainThread
    {
        /// <summary>
        /// Whether the caller is on the main thread.
        /// </summary>
        public static bool IsMainThread
        {
            get { return !Device.IsInvokeRequired; }
        }

        /// <summary>
        /// Runs the action at once when on the main thread, else queues it there.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Device.BeginInvokeOnMainThread(action);
            }
        }

        /// <summary>
        /// Runs the action on the main thread; the task ends when it has run.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (IsMainThread)
            {
                action();
                return Task.CompletedTask;
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    done.TrySetException(ex);
                }
            });
            return done.Task;
        }

        /// <summary>
        /// Starts the asynchronous work on the main thread; the task ends when that work ends.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            if (IsMainThread)
            {
                return funcTask();
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await funcTask();
                    done.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    done.TrySetException(ex);
                }
            });
            return done.Task;
        }
    }
}
