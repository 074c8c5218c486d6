/*
 * Lets a source's event reach a handler without the source holding the handler's object. The
 * constructor finds the event by reflection and subscribes a forwarder bound to this subscription.
 * It keeps only weak references to the source and target, plus the handler's method. Each raise
 * looks the target up again, and once the target has been collected, the forwarder unsubscribes
 * itself.
 */
using System;
using System.Reflection;

namespace PellaVia.Portable.Support.Events
{
    /// <summary>
    /// Subscribes to a source's event by name and forwards it to the handler's target through a weak
    /// reference, so the source does not keep the target alive. Dispose unsubscribes.
    /// </summary>
    public class WeakEventSubscription<TSource, TArgs> : IDisposable where TSource : class
    {
        private readonly WeakReference _source;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly EventInfo _event;
        private readonly Delegate _forwarder;

        public WeakEventSubscription(TSource source, string eventName, EventHandler<TArgs> handler)
            : this(source, eventName, (Delegate)handler)
        {
        }

        protected WeakEventSubscription(TSource source, string eventName, Delegate handler)
        {
            _source = new WeakReference(source);
            _target = new WeakReference(handler.Target);
            _method = handler.Method;
            // Looks on the declared type first, then on the runtime type, so an event declared
            // only on a subclass of TSource is still found.
            _event = typeof(TSource).GetEvent(eventName) ?? source.GetType().GetEvent(eventName)
                ?? throw new ArgumentException($"Event {eventName} not found on {typeof(TSource)}");
            // The forwarder is built for the event's own delegate type, so events with custom
            // handler types work as long as their signature matches OnSourceEvent's (object,
            // TArgs).
            _forwarder = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(WeakEventSubscription<TSource, TArgs>).GetMethod(nameof(OnSourceEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(source, _forwarder);
        }

        private void OnSourceEvent(object sender, TArgs args)
        {
            var target = _target.Target;
            if (target == null)
            {
                Dispose();
                return;
            }
            try
            {
                _method.Invoke(target, new object[] { sender, args });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception with its original stack trace, in place of
                // the reflection wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public void Dispose()
        {
            var source = _source.Target;
            if (source != null)
            {
                _event.RemoveEventHandler(source, _forwarder);
            }
        }
    }

    /// <summary>
    /// The same for events of the plain EventHandler type.
    /// </summary>
    public class WeakEventSubscription<TSource> : WeakEventSubscription<TSource, EventArgs> where TSource : class
    {
        public WeakEventSubscription(TSource source, string eventName, EventHandler handler)
            : base(source, eventName, (Delegate)handler)
        {
        }
    }
}
