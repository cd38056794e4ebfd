/*
 * Holds an event handler's target through a WeakReference and exposes a substitute delegate that
 * forwards to the original method while the target lives. The constructor splits the incoming
 * delegate into the weak target and an open delegate over its method. Invoke rebuilds the call,
 * and once the target is collected it hands the substitute to the unregister callback a single
 * time. The two classes differ only in using EventHandler<E> or plain EventHandler.
 */
using System;


namespace Utilities
{
	public class WeakEventHandler<T, E> : IWeakEventHandler<E>
		where E : EventArgs
		where T : class
	{

		private delegate void OpenEventHandler(T @this, object sender, E e);

		private readonly WeakReference targetRef;
		private readonly OpenEventHandler openHandler;
		private readonly EventHandler<E> handler;
		private UnregisterCallback<E> unregister;

		/// ------------------------------------------------------------------------------------
		public WeakEventHandler(EventHandler<E> eventHandler, UnregisterCallback<E> unregister)
		{
			targetRef = new WeakReference(eventHandler.Target);
			// Binding with a null target gives an open-instance delegate whose first parameter is
			// the target, so this field keeps no strong reference to it.
			openHandler = (OpenEventHandler)Delegate.CreateDelegate(
				typeof(OpenEventHandler), null, eventHandler.Method);
			// The substitute delegate points at this wrapper's Invoke. It is stored so that
			// Handler and the conversion return the same instance, which can then be matched when
			// unregistering.
			handler = Invoke;
			this.unregister = unregister;
		}

		/// ------------------------------------------------------------------------------------
		public void Invoke(object sender, E e)
		{
			var target = (T)targetRef.Target;
			if (target != null)
				openHandler(target, sender, e);
			else if (unregister != null)
			{
				unregister(handler);
				// Clearing the callback stops later events from unregistering again, so later
				// calls with a dead target do nothing.
				unregister = null;
			}
		}

		/// ------------------------------------------------------------------------------------
		public EventHandler<E> Handler
		{
			get { return handler; }
		}

		public static implicit operator EventHandler<E>(WeakEventHandler<T, E> weh)
		{
			return weh.handler;
		}
		/// ------------------------------------------------------------------------------------
	}

	public class WeakEventHandler<T> : IWeakEventHandler
	  where T : class
	{

		private delegate void OpenEventHandler(T @this, object sender, EventArgs e);

		private readonly WeakReference targetRef;
		private readonly OpenEventHandler openHandler;
		private readonly EventHandler handler;
		private UnregisterCallback unregister;

		/// ------------------------------------------------------------------------------------
		public WeakEventHandler(EventHandler eventHandler, UnregisterCallback unregister)
		{
			targetRef = new WeakReference(eventHandler.Target);
			openHandler = (OpenEventHandler)Delegate.CreateDelegate(
				typeof(OpenEventHandler), null, eventHandler.Method);
			handler = Invoke;
			this.unregister = unregister;
		}

		/// ------------------------------------------------------------------------------------
		public void Invoke(object sender, EventArgs e)
		{
			var target = (T)targetRef.Target;
			if (target != null)
				openHandler(target, sender, e);
			else if (unregister != null)
			{
				unregister(handler);
				unregister = null;
			}
		}

		/// ------------------------------------------------------------------------------------
		public EventHandler Handler
		{
			get { return handler; }
		}

		/// ------------------------------------------------------------------------------------
		public static implicit operator EventHandler(WeakEventHandler<T> weh)
		{
			return weh.handler;
		}
	}
}
