#region // Using directives
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetLoc;
using Utilities;

#endregion

namespace Synozo.SafeMode
{
	#region SafeModeManager

	/// ------------------------------------------------------------------------------------
	/// <summary>
	/// Manages safe-mode configuration.
	/// </summary>
	/// ------------------------------------------------------------------------------------
	public sealed class SafeModeManager : PersistedFile, IDisposable
	{
		#region Data Members
		// Item written to a settings file to indicate that the default unsafe item list
		// is used.
		public const string defaultSettingsItemPath = "Default";

		public const string safeModeDirName = "SimplifiedMenus";
		public const string safeModeUserFilePrefix = "SimplifiedMenus_";
		private const char pathDelimiter = '/';
		/// <summary>
		/// Built with a null user name, so its constructor returns before Reload. It starts with no
		/// unsafe items and cannot enter safe mode.
		/// </summary>
		public static SafeModeManager Default;
		private bool userWarned;
		private bool safeMode;
		private readonly string userName;
		private readonly HashSet<string> unsafeItemPaths = new HashSet<string>();
		/// <summary>
		/// Loaded once by the static constructor from the embedded list. These paths are never
		/// added to a user's list on load, and items that match them are never hidden or disabled.
		/// </summary>
		private static readonly HashSet<string> unblockableItemPaths = new HashSet<string>();
		/// <summary>
		/// Every GetComponentPath call shares this builder: it is cleared, filled by the recursion,
		/// then copied out, so calls must not overlap.
		/// </summary>
		private static readonly StringBuilder pathBuilder = new StringBuilder(500);
		#endregion

		#region Events
		public event EventHandler SafeModeChanged;

		public event EventHandler UnsafeItemsChanged;
		#endregion

		#region Data structures
		[Serializable, XmlRoot("UnsafeItems")]
		public sealed class UnsafeItems
		{
			[XmlElement("Item")]
			public List<string> Items;
		}

		[Serializable, XmlRoot("UnblockableItems")]
		public sealed class Unblockable
		{
			[XmlElement("Item")]
			public List<string> Items;
		}
		#endregion

		#region Constuctor & Destruction
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="SafeModeManager"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private SafeModeManager(string relativePath, string userName)
			: base(Path.Combine(ScrTextCollection.SettingsDirectory ?? "", relativePath), WriteScope.SettingsFile(relativePath))
		{
			// Without a settings directory or user name, nothing is loaded and localization is not
			// hooked, so this instance stays empty.
			if (ScrTextCollection.SettingsDirectory == null || userName == null)
				return;
			this.userName = userName;
			Reload();
			// Localizer.Default keeps a reference to this instance until Dispose unhooks it.
			Localizer.Default.ControlLocalized += this.ControlLocalized;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="SafeModeManager"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal SafeModeManager(string fullSafeModeFilePath) : base(fullSafeModeFilePath, null)
		{
			Reload();
			Localizer.Default.ControlLocalized += this.ControlLocalized;
		}

		static SafeModeManager()
		{
			// Not cached: the empty default would otherwise be what Get("") returns (the same
			// file name) for a user with no registered name.
			Default = new SafeModeManager(Path.Combine(safeModeDirName, GetFileNameForUser(null)), null);
			// If the embedded list cannot be read, the error is only traced and every item stays
			// blockable.
			try
			{
				var items = SafeModeManager.UnblockableItems;
				foreach (var item in items.Items)
					SafeModeManager.unblockableItemPaths.Add(item);
			}
			catch (Exception e) { Trace.TraceError(e.ToString()); }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Stops listening for localized controls.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public void Dispose()
		{
			Localizer.Default.ControlLocalized -= this.ControlLocalized;
		}
		#endregion

		#region Properties
		public int UnsafeItemCount
		{
			get { return unsafeItemPaths.Count; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Used to determine whether or not safe mode is enabled. Cannot be enabled if there are
		/// no unsafe items.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public bool SafeMode
		{
			get { return safeMode; }
			set
			{
				// Turning safe mode on with an empty list is silently ignored.
				if (value && !HasUnsafeItems)
					return;

				bool wasOn = safeMode;
				safeMode = value;
				// Open forms are walked when safe mode turns on, and when it turns off, which shows
				// the hidden items again.
				if (safeMode || wasOn)
				{
					foreach (Form form in Application.OpenForms)
						this.UpdateComponentVisibility(form, true);
				}
				// Raised on every assignment, even when the value does not change.
				if (SafeModeChanged != null)
					SafeModeChanged(this, EventArgs.Empty);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the username assigned to this safe mode settings item. For Default settings,
		/// this is null.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public string UserName
		{
			get { return userName; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether or not this manager has any unsafe items for safe
		/// mode, in which case the manager has no use other than to prevent safe mode from
		/// being turned on. If there are no unsafe items, it is just effectively taking up
		/// space in memory.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public bool HasUnsafeItems
		{
			get { return (unsafeItemPaths.Count > 0); }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the default unsafe items list from the embedded resource.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private static UnsafeItems DefaultUnsafeItems
		{
			get
			{
				var asm = Assembly.GetExecutingAssembly();
				return Memento.Deserialize<UnsafeItems>(asm.GetManifestResourceStream(
					"Synozo.SafeMode.SafeMode_Default.xml"));
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the list of items that can never be blocked, from the embedded resource.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private static Unblockable UnblockableItems
		{
			get
			{
				var asm = Assembly.GetExecutingAssembly();
				return Memento.Deserialize<Unblockable>(asm.GetManifestResourceStream(
					"Synozo.SafeMode.UnblockableItems.xml"));
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether or not the unsafe item list for this instance is
		/// the same as the default list.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public bool IsSameAsDefault
		{
			get
			{
				var defaultItems = DefaultUnsafeItems;
				// Both lists must hold the same distinct paths. Load drops unblockable entries, so
				// a default list that contains one never compares equal.
				return (unsafeItemPaths.Count == defaultItems.Items.Count &&
					defaultItems.Items.All(item => this.unsafeItemPaths.Contains(item)));
			}
		}
		#endregion

		#region Public methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the settings for the specified user.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static SafeModeManager Get(string userName)
		{
			// FromCache is keyed on the relative path, e.g.
			// "SimplifiedMenus\SimplifiedMenus_User1.xml".
			return FromCache(Path.Combine(safeModeDirName, GetFileNameForUser(userName)),
				relFilePath => new SafeModeManager(relFilePath, userName));
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the settings file name for the specified user.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static string GetFileNameForUser(string userName)
		{
			// A null user name concatenates as empty, giving "SimplifiedMenus_.xml" for the
			// default settings.
			return safeModeUserFilePrefix + userName + ".xml";
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Sets up the control and all its child controls according to what should be visible
		/// and/or enabled with respect to safe mode.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public void SetupControl(Control control)
		{
			this.UpdateComponentVisibility(control, false);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Finds out if a given component is a child of a parent component that is
		/// currently considered unsafe.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public bool IsControlUnsafe(Component component)
		{
			var itemPath = GetComponentPath(component);

			// An item is unsafe if its own path or any ancestor path is listed. For example,
			// "MainForm/menuStrip/mnuFile/mnuPrint" is tried, then "MainForm/menuStrip/mnuFile",
			// and so on, until no delimiter remains.
			while (!this.unsafeItemPaths.Contains(itemPath))
			{
				var parentIndex = itemPath.LastIndexOf(pathDelimiter);
				if (parentIndex == -1)
					return false;

				itemPath = itemPath.Substring(0, parentIndex);
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Finds out if a given component is currently considered unsafe while safe mode
		/// is enabled.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public bool IsControlBlocked(Component control)
		{
			return (IsControlUnsafe(control) && this.safeMode);
		}

		public void ReplaceWith(SafeModeManager source)
		{
			// Settings without a write scope are read-only, and this check runs before the write
			// lock is taken.
			if (writeScope == null)
			{
				throw new InvalidOperationException(
					"Attempting to modify read-only default safe mode settings.");
			}

			ObtainWriteLock();

			unsafeItemPaths.Clear();
			unsafeItemPaths.UnionWith(source.unsafeItemPaths);

			if (this.UnsafeItemsChanged != null)
				this.UnsafeItemsChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Internal methods
		internal void UpdateUnsafe(Component component, bool newUnsafeValue)
		{
			if (writeScope == null)
			{
				throw new InvalidOperationException(
					"Attempting to modify read-only default safe mode settings.");
			}

			// Components that are not blockable are ignored without taking the lock or raising
			// UnsafeItemsChanged.
			if (!IsBlockable(component))
				return;

			ObtainWriteLock();
			string path = GetComponentPath(component);
			if (newUnsafeValue)
				this.unsafeItemPaths.Add(path);
			else
				this.unsafeItemPaths.Remove(path);

			if (this.UnsafeItemsChanged != null)
				this.UnsafeItemsChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Private methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether or not the component can be blocked. Only tool strip items,
		/// buttons and combo boxes that are not "unblockable" are considered for safe mode.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal static bool IsBlockable(Component component)
		{
			return (component as ToolStripItem != null || component as Button != null ||
				component as ComboBox != null) && !IsUnblockable(component);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether or not the component is an "unblockable" item.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal static bool IsUnblockable(Component component)
		{
			return SafeModeManager.unblockableItemPaths.Contains(GetComponentPath(component));
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the username in the specified file.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static string GetUserNameFromFile(string fileName)
		{
			return GetUserNameFromFile(fileName, safeModeUserFilePrefix);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the username in the specified file having the specified file prefix. The
		/// fileName and filePrefix parameters don't need to have a path.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static string GetUserNameFromFile(string fileName, string filePrefix)
		{
			// The prefix may appear anywhere, in any case, so a full path also works. A name
			// without the prefix yields "".
			int i = fileName.IndexOf(filePrefix, StringComparison.OrdinalIgnoreCase);
			if (i == -1)
				return "";

			int startPos = i + filePrefix.Length;
			// Assumes a four-character extension such as ".xml". "SimplifiedMenus_User1.xml" gives
			// start 16 and length 25 - 4 - 16 = 5, so the result is "User1". A name shorter than
			// prefix plus extension makes Substring throw.
			var length = fileName.Length - 4 - startPos;
			return fileName.Substring(startPos, length);
		}

		private static string GetComponentPath(Component component)
		{
			pathBuilder.Length = 0;
			GetComponentPath(component, pathBuilder);
			return pathBuilder.ToString();
		}

		private static void GetComponentPath(Component component, StringBuilder builder)
		{
			// The form name is the root segment, so recursion stops here.
			if (component as Form != null)
			{
				builder.Append(((Form)component).Name);
				return;
			}

			var item = component as ToolStripItem;
			if (item != null)
			{
				// Drop-down items hang under their parent menu item. Top-level items hang under
				// their ToolStrip, whose path continues through Parent.
				var owner = (Component)item.OwnerItem ?? item.Owner;
				GetComponentPath(owner, builder);

				builder.Append(pathDelimiter);
				builder.Append(item.Name);
				return;
			}

			var ctrl = component as Control;
			// Null or other components add nothing, so a chain that never reaches a Form starts
			// with "/".
			if (ctrl == null)
				return;

			var name = ctrl.Name;
			// The ComboBox hosted by a ToolStripComboBox is renamed to the host item name plus
			// "Combo". For example, "cboBook" becomes the segment "cboBookCombo", which keeps it
			// apart from the host item's own path.
			if (ctrl.Parent is ToolStrip)
			{
				foreach (ToolStripItem i in ((ToolStrip)ctrl.Parent).Items)
				{
					if (i is ToolStripComboBox && ((ToolStripComboBox)i).ComboBox == ctrl)
						name = i.Name + "Combo";
				}
			}

			GetComponentPath(ctrl.Parent, builder);
			builder.Append(pathDelimiter);
			builder.Append(name);
		}

		private void UpdateComponentVisibility(Component component, bool fromSafeModeChanged)
		{
			if (component as Control != null)
			{
				UpdateControlVisibility((Control)component, false, fromSafeModeChanged);
				return;
			}

			if (component is ToolStripItem)
				this.UpdateToolStripItemVisibility(component as ToolStripItem, false, fromSafeModeChanged);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Updates the visibility and tag for a given parent tool strip item according to what
		/// should be visible and/or enabled with respect to safe mode.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void UpdateToolStripItemVisibility(ToolStripItem item,
			bool parentItemIsUnsafe, bool fromSafeModeChanged)
		{
			var itemPath = GetComponentPath(item);
			// An unblockable item overrides both its own listing and an unsafe parent, and its
			// children then inherit "safe".
			bool ctrlIsUnsafe = !SafeModeManager.unblockableItemPaths.Contains(itemPath) && (parentItemIsUnsafe || this.unsafeItemPaths.Contains(itemPath));

			if (ctrlIsUnsafe)
			{
				// Unhook first so that repeated setup calls never attach the handlers twice.
				item.VisibleChanged -= this.ctrl_VisibleChanged;
				item.EnabledChanged -= this.ctrl_EnabledChanged;
				if (this.safeMode)
				{
					// While safe mode is on, these handlers undo any later attempt to show or
					// enable the item.
					item.VisibleChanged += this.ctrl_VisibleChanged;
					item.EnabledChanged += this.ctrl_EnabledChanged;
				}

				// Outside safe mode, setup leaves the item's own Visible and Enabled values alone.
				if (fromSafeModeChanged || this.safeMode)
				{
					item.Visible = !this.safeMode;
					item.Enabled = !this.safeMode;
				}
			}

			var dropDownItem = item as ToolStripDropDownItem;
			if (dropDownItem != null)
			{
				foreach (var subItem in dropDownItem.DropDownItems)
					this.UpdateToolStripItemVisibility(subItem as ToolStripItem, ctrlIsUnsafe, fromSafeModeChanged);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Updates the visibility and tag for a given parent control according to what should
		/// be visible and/or enabled with respect to safe mode.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void UpdateControlVisibility(Control ctrl,
			bool parentItemIsUnsafe, bool fromSafeModeChanged)
		{
			var itemPath = GetComponentPath(ctrl);
			// Controls are only disabled, never hidden. Only tool strip items are hidden.
			bool ctrlIsUnsafe = (!SafeModeManager.unblockableItemPaths.Contains(itemPath) && (parentItemIsUnsafe || this.unsafeItemPaths.Contains(itemPath)));

			if (ctrlIsUnsafe)
			{
				ctrl.EnabledChanged -= this.ctrl_EnabledChanged;
				if (this.safeMode)
					ctrl.EnabledChanged += this.ctrl_EnabledChanged;

				if (fromSafeModeChanged || this.safeMode)
					ctrl.Enabled = !this.safeMode;
			}

			// Unsafety passes down, so every child of an unsafe container is disabled unless it is
			// unblockable.
			foreach (Control c in ctrl.Controls)
				UpdateControlVisibility(c, ctrlIsUnsafe, fromSafeModeChanged);

			// Update tool strip items if there are any.
			var toolStrip = ctrl as ToolStrip;
			// Tool strip items are not in Controls, so they are walked separately.
			if (toolStrip != null)
			{
				foreach (var item in toolStrip.Items)
					this.UpdateToolStripItemVisibility(item as ToolStripItem, ctrlIsUnsafe, fromSafeModeChanged);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Reset the controls visibility to no visible if it is triggered.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void ctrl_VisibleChanged(object sender, EventArgs e)
		{
			if (sender is Control)
				((Control)sender).Visible = false;
			if (sender is ToolStripItem)
				((ToolStripItem)sender).Visible = false;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Reset the controls enabled to false if it is triggered.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void ctrl_EnabledChanged(object sender, EventArgs e)
		{
			if (sender is Control)
			{
				((Control)sender).Enabled = false;
			}
			if (sender is ToolStripItem)
				((ToolStripItem)sender).Enabled = false;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Called when Localized a control.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void ControlLocalized(object sender, ControlLocalizedEventArgs e)
		{
			// Only whole forms are set up again; localizing a single child control triggers
			// nothing.
			if (e.Control as Form != null)
				this.SetupControl((Form)e.Control);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Loads data out of a file containing a settings stored in the old text format.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private List<string> LoadDataInOldFormat(string path)
		{
			var items = new List<string>();

			try
			{
				if (path != null && File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
					{
						var l = line;
						// Only lines starting with "*" count. "*MainForm mnuFile extra" gives
						// "MainForm/mnuFile", and any tokens after the second are ignored.
						if (l.StartsWith("#") || l.Trim().Length == 0 || !l.StartsWith("*"))
							continue;

						// Split on single spaces, so "*A  B" gives "A/" from its empty second
						// token.
						var tokens = l.Substring(1).Split(' ');

						if (tokens.Length < 2)
							continue;

						var s = tokens[0] + pathDelimiter + tokens[1];
						items.Add(s);
					}
				}
			}
			catch (Exception e)
			{
				// Only the first error per instance is reported. The list returned holds whatever
				// was collected before the failure.
				if (!this.userWarned)
				{
					this.userWarned = true;
					ErrorReporter.Default.ReportException(e);
				}
			}

			return items;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Reads the settings from disk and populates the file's properties. This method should
		/// be called after the file path and any of its default property values are set.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override void ReadFromDisk()
		{
			var prevSafeModeValue = this.SafeMode;

			try
			{
				// Safe mode is turned off before the list is swapped. The finally block turns it
				// back on, which re-applies the new list to open forms.
				this.SafeMode = false;
				unsafeItemPaths.Clear();

				// A missing file falls back to the built-in list.
				var settings = File.Exists(fileFullPath) ?
					Memento.GetXml<UnsafeItems>(fileFullPath) : DefaultUnsafeItems;

				// A file with no items leaves the list empty, so safe mode stays off.
				if (settings.Items != null)
				{
					// A file holding only the "Default" marker follows the current built-in list.
					if (settings.Items.Count == 1 &&
						settings.Items[0] == defaultSettingsItemPath)
					{
						settings = DefaultUnsafeItems;
					}

					foreach (var item in settings.Items)
					{
						// Unblockable paths are dropped even when a file lists them.
						if (!SafeModeManager.unblockableItemPaths.Contains(item))
							this.unsafeItemPaths.Add(item);
					}
				}
			}
			catch (Exception e)
			{
				if (!this.userWarned)
				{
					this.userWarned = true;
					ErrorReporter.Default.ReportException(e);
				}
			}
			finally
			{
				// This runs even after a read error, and it re-enables safe mode only if some
				// items were loaded.
				this.SafeMode = (prevSafeModeValue && HasUnsafeItems);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Writes the settings to disk. This method should be called after the file's 
		/// properties are set.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override void WriteToDisk()
		{
			if (writeScope == null)
			{
				throw new InvalidOperationException(
					"Attempting to save read-only default safe mode settings.");
			}
			try
			{
				var dirName = Path.GetDirectoryName(fileFullPath);
				if (!Directory.Exists(dirName))
					Directory.CreateDirectory(dirName);

				var items = new UnsafeItems();
				// Storing the marker instead of a copy means later reads take the built-in list as
				// it then stands.
				items.Items = IsSameAsDefault ?
					new List<string> { defaultSettingsItemPath } : unsafeItemPaths.ToList();

				Memento.SetXml(items, fileFullPath);
			}
			catch (Exception e)
			{
				// The warning flag is shared with reading, so a failure here is silent if a read
				// already reported one.
				if (!this.userWarned)
				{
					this.userWarned = true;
					ErrorReporter.Default.ReportException(e);
				}
			}
		}
		#endregion
	}
	#endregion
}
