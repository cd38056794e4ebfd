using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace NetLoc
{
	/// <summary>
	/// Localizes the texts of the program. The translations of a language come from the file
	/// "Localization.{LanguageId}.txt" in the program's folder, one "path&lt;TAB&gt;text" a line
	/// (\n stands for a line break). A text with no translation is its English text.
	/// </summary>
	public class Localizer
	{
		public const string EnglishId = "en";

		public static readonly PropertyInfo ToolStripItemTextProp = typeof(ToolStripItem).GetProperty("Text");
		public static readonly PropertyInfo ControlTextProp = typeof(Control).GetProperty("Text");

		public static Localizer Default = new Localizer();

		private string languageId = EnglishId;
		private Dictionary<string, string> translations = new Dictionary<string, string>();
		private readonly List<LocUpdater> updaters = new List<LocUpdater>();

		/// <summary>Raised after a control and its sub-components have been localized.</summary>
		public event EventHandler<ControlLocalizedEventArgs> ControlLocalized;

		/// <summary>
		/// The language of the texts. Setting it loads that language's translations and re-applies
		/// every registered updater; the updaters of collected or disposed objects are dropped.
		/// </summary>
		public string LanguageId
		{
			get { return languageId; }
			set
			{
				languageId = string.IsNullOrEmpty(value) ? EnglishId : value;
				translations = LoadTranslations(languageId);
				lock (updaters)
					updaters.RemoveAll(updater => !updater.Update(this));
			}
		}

		/// <summary>The translation of the key's text in the current language, else its text.</summary>
		public string this[LocKey key]
		{
			get
			{
				string text;
				if (key.Path != null && translations.TryGetValue(key.Path, out text))
					return text;
				return key.Text;
			}
		}

		/// <summary>
		/// Keeps the updater to re-apply when the language changes (a form registers one before the
		/// data its action reads is set up).
		/// </summary>
		public void RegisterLocUpdater(LocUpdater updater)
		{
			lock (updaters)
				updaters.Add(updater);
		}

		public static string Str(string text)
		{
			return Default[new LocKey(text, text)];
		}

		public static string Str(LocKey key)
		{
			return Default[key];
		}

		/// <summary>
		/// The key of an enum value: its type and name, with its name as the English text.
		/// </summary>
		public static LocKey EnumToLok(Enum value)
		{
			return new LocKey(value.GetType().Name + "." + value, value.ToString());
		}

		/// <summary>
		/// Localizes the text of a control and of all its sub-components; a later language change
		/// re-applies them.
		/// </summary>
		public static void Ctrl(Control control)
		{
			Default.LocalizeControl(control);
		}

		private void LocalizeControl(Control control)
		{
			string root = string.IsNullOrEmpty(control.Name) ? control.GetType().Name : control.Name;
			foreach (object component in FindSubComponents(control))
			{
				string name = NameOf(component);
				string path = component == control ? root : root + "." + name;
				if (component is Control)
					RegisterText(path, component, ControlTextProp);
				else if (component is ToolStripItem)
					RegisterText(path, component, ToolStripItemTextProp);
				else if (component is ColumnHeader)
					RegisterText(path, component, typeof(ColumnHeader).GetProperty("Text"));
				else if (component is DataGridViewColumn)
					RegisterText(path, component, typeof(DataGridViewColumn).GetProperty("HeaderText"));
			}
			ControlLocalized?.Invoke(this, new ControlLocalizedEventArgs { Control = control });
		}

		private void RegisterText(string path, object component, PropertyInfo prop)
		{
			if (string.IsNullOrEmpty(prop.GetValue(component, null) as string))
				return;
			var updater = new PropertyLocUpdater(path + "." + prop.Name, component, prop);
			RegisterLocUpdater(updater);
			updater.Update(this);
		}

		private static string NameOf(object component)
		{
			string name = null;
			if (component is Control)
				name = ((Control)component).Name;
			else if (component is ToolStripItem)
				name = ((ToolStripItem)component).Name;
			else if (component is DataGridViewColumn)
				name = ((DataGridViewColumn)component).Name;
			else if (component is ColumnHeader)
				name = ((ColumnHeader)component).Name;
			return string.IsNullOrEmpty(name) ? component.GetType().Name : name;
		}

		/// <summary>
		/// The control itself and everything under it: child controls, tool strip items (with
		/// their drop-down items), context menus, list view columns and grid columns.
		/// </summary>
		public static IEnumerable<object> FindSubComponents(Control control)
		{
			List<object> found = new List<object>();
			AddComponents(control, found);
			return found;
		}

		private static void AddComponents(object component, List<object> found)
		{
			if (component == null || found.Contains(component))
				return;
			found.Add(component);
			Control control = component as Control;
			if (control != null)
			{
				AddComponents(control.ContextMenuStrip, found);
				foreach (Control child in control.Controls)
					AddComponents(child, found);
			}
			if (component is ToolStrip)
				foreach (ToolStripItem item in ((ToolStrip)component).Items)
					AddComponents(item, found);
			if (component is ToolStripDropDownItem)
				foreach (ToolStripItem item in ((ToolStripDropDownItem)component).DropDownItems)
					AddComponents(item, found);
			if (component is ListView)
				foreach (ColumnHeader column in ((ListView)component).Columns)
					AddComponents(column, found);
			if (component is DataGridView)
				foreach (DataGridViewColumn column in ((DataGridView)component).Columns)
					AddComponents(column, found);
		}

		private static Dictionary<string, string> LoadTranslations(string languageId)
		{
			var result = new Dictionary<string, string>();
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization." + languageId + ".txt");
			if (!File.Exists(path))
				return result;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0)
					result[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
			}
			return result;
		}
	}
}
