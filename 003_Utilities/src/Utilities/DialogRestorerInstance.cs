using System;

namespace Utilities
{
	/// <summary>
	/// Interface every DialogRestorer instance must implement to provide info about the dialog and settings
	/// </summary>
	public interface DialogRestorerInstance
	{
        /// <summary>
		/// A unique number for an instance of a dialog.
		/// Each instance calls a different one from DialogRestorer.NewInstanceNbr()
		/// The number is used to serialize the window setting in the configuration
		/// </summary>
		int InstanceNbr { get; }
	}

	/// <summary>
	/// Handler has the delegate type that UnregisterCallback takes, so it can be passed straight
	/// through.
	/// </summary>
	public interface IWeakEventHandler
	{
		EventHandler Handler { get; }
	}

	/// <summary>
	/// Generic form for EventHandler&lt;E&gt;, which pairs with UnregisterCallback&lt;E&gt;.
	/// </summary>
	public interface IWeakEventHandler<E> where E : EventArgs
	{
		EventHandler<E> Handler { get; }
	}

	public delegate void UnregisterCallback(EventHandler eventHandler);
	public delegate void UnregisterCallback<E>(EventHandler<E> eventHandler) where E : EventArgs;
}
