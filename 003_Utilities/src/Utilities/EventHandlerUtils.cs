/*
 * Wraps an instance-method event handler in a WeakEventHandler built by reflection, so the
 * returned delegate does not keep the handler's target alive. The unregister callback is passed
 * on, and the wrapper calls it once it finds the target gone. The two overloads do the same for
 * EventHandler<E> and for plain EventHandler.
 */
using System;

namespace Utilities
{
	public static class EventHandlerUtils
	{
		/// ------------------------------------------------------------------------------------
		public static EventHandler<E> MakeWeak<E>(EventHandler<E> eventHandler,
			UnregisterCallback<E> unregister) where E : EventArgs
		{
			if (eventHandler == null)
				throw new ArgumentNullException("eventHandler");

			// Static methods and delegates without a target are rejected, since the wrapper needs
			// an object to hold weakly.
			if (eventHandler.Method.IsStatic || eventHandler.Target == null)
				throw new ArgumentException("Only instance methods are supported.", "eventHandler");

			var wehType = typeof(WeakEventHandler<,>);
			// The wrapper's first type argument is the method's declaring type, which lets it call
			// the method as an open delegate on the recovered target.
			var args = new[]
			{
				eventHandler.Method.DeclaringType,
				typeof(E)
			};
			var wehGenType = wehType.MakeGenericType(args);

			var wehTypeCtr = wehGenType.GetConstructor(new[]
			{
				typeof(EventHandler<E>),
				typeof(UnregisterCallback<E>)
			});
			IWeakEventHandler<E> weh = (IWeakEventHandler<E>)wehTypeCtr.Invoke(new object[] { eventHandler, unregister });
			return weh.Handler;
		}

		/// ------------------------------------------------------------------------------------
		public static EventHandler MakeWeak(EventHandler eventHandler, UnregisterCallback unregister)
		{
			if (eventHandler == null)
				throw new ArgumentNullException("eventHandler");

			if (eventHandler.Method.IsStatic || eventHandler.Target == null)
				throw new ArgumentException("Only instance methods are supported.", "eventHandler");

			var wehType = typeof(WeakEventHandler<>);
			var args = new[]
			{
				eventHandler.Method.DeclaringType
			};
			var wehGenType = wehType.MakeGenericType(args);

			var wehTypeCtr = wehGenType.GetConstructor(new[] { typeof(EventHandler), typeof(UnregisterCallback) });
			IWeakEventHandler weh = (IWeakEventHandler)wehTypeCtr.Invoke(new object[] { eventHandler, unregister });
			return weh.Handler;
		}
	}
}
