// Stands in for the Gecko browser engine (Geckofx): the XPCOM side (Xpcom, preferences, prompt factory,
// nsAString) and the nsI* interfaces that the code calls. The stand-in's own objects implement them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Gecko
{
	/// <summary>The engine's runtime: the platform checks, start and stop, and interface lookups.</summary>
	public static class Xpcom
	{
		/// <summary>True when running on Microsoft .NET (false under Mono).</summary>
		public static bool IsDotNet
		{
			get { return Type.GetType("Mono.Runtime") == null; }
		}

		public static bool IsMono
		{
			get { return !IsDotNet; }
		}

		public static bool IsLinux
		{
			get { return Environment.OSVersion.Platform == PlatformID.Unix; }
		}

		public static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		/// <summary>True from the first browser made (or Initialize) until Shutdown.</summary>
		public static bool IsInitialized { get; private set; }

		public static void Initialize()
		{
			IsInitialized = true;
		}

		public static void Shutdown()
		{
			IsInitialized = false;
		}

		/// <summary>The object seen through interface T, or null when it does not implement T.</summary>
		public static T QueryInterface<T>(object obj) where T : class
		{
			return obj as T;
		}

		/// <summary>The engine service with the given contract id, seen through T (null when there is none).</summary>
		public static T GetService<T>(string contractId) where T : class
		{
			switch (contractId)
			{
				case "@mozilla.org/gfx/printsettings-service;1":
					return PrintSettingsService.Create() as T;
				default:
					return null;
			}
		}
	}

	/// <summary>The engine's preferences (name to value).</summary>
	public class GeckoPreferences
	{
		static readonly GeckoPreferences s_user = new GeckoPreferences();
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public static GeckoPreferences User
		{
			get { return s_user; }
		}

		/// <summary>The value of a preference, or null when it is not set.</summary>
		public object this[string name]
		{
			get
			{
				object value;
				return m_values.TryGetValue(name, out value) ? value : null;
			}
			set { m_values[name] = value; }
		}
	}

	/// <summary>Where the engine gets the service that shows a page's prompts (alert, confirm, ...).</summary>
	public static class PromptFactory
	{
		public static Func<nsIPromptService2> PromptServiceCreator { get; set; }
	}

	/// <summary>A string passed into and out of engine calls.</summary>
	public class nsAString : IDisposable
	{
		string m_data;

		public nsAString()
		{
			m_data = string.Empty;
		}

		public nsAString(string value)
		{
			m_data = value ?? string.Empty;
		}

		internal void SetData(string value)
		{
			m_data = value ?? string.Empty;
		}

		public override string ToString()
		{
			return m_data;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The print settings service: gives the settings a print uses. The engine hands its services out
	/// as COM objects, which callers release with Marshal.ReleaseComObject, so this one is an interface
	/// pointer (a table of the methods below and a reference count) seen through the runtime's wrapper.
	/// </summary>
	static class PrintSettingsService
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		delegate int QueryInterfaceMethod(IntPtr self, ref Guid iid, out IntPtr result);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		delegate uint CountMethod(IntPtr self);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		delegate int GetSettingsMethod(IntPtr self, out IntPtr settings);

		static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
		// the delegates live as long as the table that points at them
		static readonly Delegate[] s_methods = { new QueryInterfaceMethod(QueryInterface), new CountMethod(AddRef),
			new CountMethod(Release), new GetSettingsMethod(GetGlobalPrintSettingsAttribute) };
		static readonly IntPtr s_vtable = MakeVtable();

		static IntPtr MakeVtable()
		{
			IntPtr vtable = Marshal.AllocHGlobal(IntPtr.Size * s_methods.Length);
			for (int i = 0; i < s_methods.Length; i++)
				Marshal.WriteIntPtr(vtable, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(s_methods[i]));
			return vtable;
		}

		public static object Create()
		{
			IntPtr self = Marshal.AllocHGlobal(IntPtr.Size * 2);
			Marshal.WriteIntPtr(self, s_vtable);
			Marshal.WriteIntPtr(self, IntPtr.Size, new IntPtr(1));
			object wrapper = Marshal.GetObjectForIUnknown(self);
			Marshal.Release(self);
			return wrapper;
		}

		static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr result)
		{
			result = IntPtr.Zero;
			if (iid != IID_IUnknown && iid != typeof(nsIPrintSettingsService).GUID)
				return unchecked((int)0x80004002); // E_NOINTERFACE
			AddRef(self);
			result = self;
			return 0;
		}

		static uint AddRef(IntPtr self)
		{
			long count = Marshal.ReadIntPtr(self, IntPtr.Size).ToInt64() + 1;
			Marshal.WriteIntPtr(self, IntPtr.Size, new IntPtr(count));
			return (uint)count;
		}

		static uint Release(IntPtr self)
		{
			long count = Marshal.ReadIntPtr(self, IntPtr.Size).ToInt64() - 1;
			Marshal.WriteIntPtr(self, IntPtr.Size, new IntPtr(count));
			if (count == 0)
				Marshal.FreeHGlobal(self);
			return (uint)count;
		}

		static int GetGlobalPrintSettingsAttribute(IntPtr self, out IntPtr settings)
		{
			settings = Marshal.GetComInterfaceForObject(new PrintSettings(), typeof(nsIPrintSettings));
			return 0;
		}

		class PrintSettings : nsIPrintSettings
		{
		}
	}

	public interface nsIDOMNode
	{
		nsIDOMNode GetParentNodeAttribute();
	}

	public interface nsIDOMElement : nsIDOMNode
	{
	}

	public interface nsIDOMHTMLElement : nsIDOMElement
	{
		void GetContentEditableAttribute(nsAString value);
	}

	public interface nsIDOMHTMLInputElement : nsIDOMHTMLElement
	{
		int GetSelectionStartAttribute();
		int GetSelectionEndAttribute();
		void SetSelectionStartAttribute(int value);
		void SetSelectionEndAttribute(int value);
	}

	public interface nsIDOMHTMLTextAreaElement : nsIDOMHTMLElement
	{
		int GetSelectionStartAttribute();
		int GetSelectionEndAttribute();
		void SetSelectionStartAttribute(int value);
		void SetSelectionEndAttribute(int value);
		void GetValueAttribute(nsAString value);
	}

	public interface nsIDOMDocument : nsIDOMNode
	{
	}

	public interface nsIDOMHTMLDocument : nsIDOMDocument
	{
		bool ExecCommand(nsAString command, bool showUI, nsAString value);
	}

	public interface nsIDOMWindow
	{
		/// <summary>The window showing the content.</summary>
		nsIDOMWindow GetContentAttribute();
		void GetNameAttribute(nsAString name);
		bool Find(nsAString text, bool caseSensitive, bool backwards, bool wrapAround, bool wholeWord, bool searchInFrames, bool showDialog);
	}

	public interface nsISelection
	{
	}

	public interface nsISelectionPrivate
	{
		void AddSelectionListener(nsISelectionListener listener);
		void RemoveSelectionListener(nsISelectionListener listener);
		void ScrollIntoView(short region, bool isSynchronous, short vPercent, short hPercent);
	}

	public interface nsISelectionListener
	{
		void NotifySelectionChanged(nsIDOMDocument doc, nsISelection sel, short reason);
	}

	public interface nsIEditor
	{
		void AddEditorObserver(nsIEditorObserver observer);
		void RemoveEditorObserver(nsIEditorObserver observer);
	}

	public interface nsIEditorObserver
	{
		/// <summary>Called after each change the editor makes to the document.</summary>
		void EditAction();
	}

	public interface nsIWebBrowserFocus
	{
		void Activate();
		void Deactivate();
		nsIDOMElement GetFocusedElementAttribute();
		void SetFocusedElementAttribute(nsIDOMElement element);
		nsIDOMWindow GetFocusedWindowAttribute();
	}

	public interface nsIDocShell
	{
		/// <summary>0 when the document is loaded and nothing is loading.</summary>
		uint GetBusyFlagsAttribute();
	}

	public interface nsIMarkupDocumentViewer
	{
		float GetFullZoomAttribute();
		void SetFullZoomAttribute(float zoom);
	}

	public interface nsIWebBrowserPrint
	{
		void Print(nsIPrintSettings printSettings, nsIWebProgressListener progressListener);
	}

	public interface nsIWebProgressListener
	{
	}

	[ComImport, Guid("6b4b9421-7dcf-4262-ad3f-11c51cd966d7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface nsIPrintSettings
	{
	}

	[ComImport, Guid("12699391-7ba2-40d1-868a-a2b157cf63c8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface nsIPrintSettingsService
	{
		nsIPrintSettings GetGlobalPrintSettingsAttribute();
	}

	/// <summary>The service that shows a page's prompts. The stand-in runs no page scripts, so it never asks for one.</summary>
	public interface nsIPromptService2
	{
	}
}
