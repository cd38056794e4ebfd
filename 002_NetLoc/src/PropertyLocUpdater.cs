using System;
using System.Reflection;
using System.Windows.Forms;

namespace NetLoc
{
	public delegate void LocUpdateActionDelegate(object obj, Localizer localizer);
	
	public class PropertyLocUpdater : LocUpdater
	{
		private LocKey locKey;
		// To allow garbage collecting with the control or menu item
		private WeakReference objRef;
		private PropertyInfo prop;
		private object[] index;
		
		/// <summary>
		/// An empty index array is stored as null so non-indexed properties get the null index that
		/// reflection expects.
		/// </summary>
		public PropertyLocUpdater(string path, object obj, PropertyInfo prop, params object[] index)
		{
			this.index = index.Length > 0 ? index : null;
			// The key pairs the path with the property's current text; a null or non-string value
			// becomes an empty string.
			locKey = new LocKey(path, prop.GetValue(obj, this.index) as string ?? "");
			objRef = new WeakReference(obj);
			this.prop = prop;
		}
		
		public bool IsForObject(object obj)
		{
			object boundObj = objRef.Target;
			if (boundObj == null)
				return false;
			// Reference comparison, so only the exact bound instance matches, never an equal one.
			return boundObj == obj;
		}
		
		public bool IsForTextProperty {
			get { return prop == Localizer.ToolStripItemTextProp || prop == Localizer.ControlTextProp; }
		}
		
		public LocKey LocKey { get { return locKey; } }
		
		/// <summary>
		/// Returns false once the target is collected or disposed, so the caller can drop this
		/// updater.
		/// </summary>
		public bool Update(Localizer localizer)
		{
			// Assigning System.WeakReference.Target copies the weak reference into a local variable that has a strong reference.
			// A different thread decrementing the reference count thus will not release obj.
			object obj = objRef.Target;
			if (obj == null)
				return false;
			if (obj is Control && ((Control)obj).IsDisposed)
				return false;
			try {
				prop.SetValue(obj, localizer[locKey], index);
			}
			catch (TargetInvocationException) {
				// Workaround for UI element that haven’t been created yet
				return true;
			}
			// True also covers the swallowed invocation failure, keeping the updater for a later
			// language change.
			return true;
		}
	}
	
	public class ActionLocUpdater : LocUpdater
	{
		private LocUpdateActionDelegate action;
		// To allow garbage collecting with the control
		private WeakReference objRef;
		private LocKey locKey;
		
		public ActionLocUpdater(object obj, LocUpdateActionDelegate action, LocKey locKey)
		{
			this.action = action;
			objRef = new WeakReference(obj);
			this.locKey = locKey;
		}
		
		/// <summary>
		/// Without a key, LocKey is null for this updater.
		/// </summary>
		public ActionLocUpdater(object obj, LocUpdateActionDelegate action) : this(obj, action, null) {
		}
		
		public bool Update(Localizer localizer)
		{
			// Assigning System.WeakReference.Target copies the weak reference into a local variable that has a strong reference.
			// A different thread decrementing the reference count thus will not release obj.
			object obj = objRef.Target;
			if (obj == null)
				return false;
			if (obj is Control && ((Control)obj).IsDisposed)
				return false;
			// Also need to check if the ToolStripItem has been removed
			if (obj is ToolStripItem && ((ToolStripItem)obj).IsDisposed)
				return false;
			// The action runs only while the target is alive and not disposed.
			action(obj, localizer);
			return true;
		}
		
		public LocKey LocKey { get { return locKey; } }
	}
}
