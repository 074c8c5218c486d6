// Stand-in for Nito.AsyncEx 4's AsyncFactory<T>.FromEvent(object, string), which Nito.AsyncEx 5 (the
// version served here) no longer has. Written from its callers.
using System;
using System.Threading.Tasks;

namespace Nito.AsyncEx
{
    public static class AsyncFactory<TEventArgs>
    {
        /// <summary>
        /// Subscribes to the named event of target at once; the task completes with the arguments of
        /// its next raise, after which the handler is removed. Continuations run inside the raise, so
        /// the awaiting code sees the event before the raiser goes on.
        /// </summary>
        public static Task<TEventArgs> FromEvent(object target, string eventName)
        {
            var eventInfo = target.GetType().GetEvent(eventName)
                ?? throw new ArgumentException($"Event {eventName} not found on {target.GetType()}");
            var tcs = new TaskCompletionSource<TEventArgs>();
            Delegate handler = null;
            Action<object, TEventArgs> raised = (sender, args) =>
            {
                eventInfo.RemoveEventHandler(target, handler);
                tcs.TrySetResult(args);
            };
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, raised.Target, raised.Method);
            eventInfo.AddEventHandler(target, handler);
            return tcs.Task;
        }
    }
}
