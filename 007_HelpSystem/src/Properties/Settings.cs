using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace HelpSystem.Properties
{
	/// <summary>
	/// The user's settings of the help system, kept by the application settings provider between
	/// runs.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>The zoom of the help pages (1 is 100%).</summary>
		[UserScopedSetting]
		[DefaultSettingValue("1")]
		public double Zoom
		{
			get { return (double)this["Zoom"]; }
			set { this["Zoom"] = value; }
		}

		/// <summary>Names of the forms whose guide the user closed.</summary>
		[UserScopedSetting]
		public StringCollection HiddenGuides
		{
			get { return (StringCollection)this["HiddenGuides"]; }
			set { this["HiddenGuides"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("Normal")]
		public FormWindowState HelpBrowserWindowState
		{
			get { return (FormWindowState)this["HelpBrowserWindowState"]; }
			set { this["HelpBrowserWindowState"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("0, 0, 0, 0")]
		public Rectangle HelpBrowserBounds
		{
			get { return (Rectangle)this["HelpBrowserBounds"]; }
			set { this["HelpBrowserBounds"] = value; }
		}
	}
}
