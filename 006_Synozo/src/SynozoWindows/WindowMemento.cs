using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Utilities;

namespace Synozo.SynozoWindows
{
	/// <summary>
	/// The base for a Memento class for saving the window state.
	/// </summary>
	public abstract class WindowMemento
	{
		/// <summary>
		/// Constructor
		/// </summary>
		protected WindowMemento()
		{
		}

		/// <summary>
		/// The window type of the memento, such as
		/// "Synozo.Change.ReviewForm"
		/// </summary>
		public abstract string WindowType { get; }

		/// <summary>
		/// Name of window as a localized string.
		/// </summary>
		public abstract string LocalizedName();

		public Rectangle Bounds;

		public FormWindowState WindowState;

		#region Boilerplate code for all permanent windows and dialogs ...

		/// <summary>
		/// Restore the window's location
		/// </summary>
		public void RestoreLocation(Form form)
		{
			form.StartPosition = FormStartPosition.Manual;
			// Normal state is set first so that location and size apply to the restore bounds
			// rather than to a maximized or minimized window.
			form.WindowState = FormWindowState.Normal;
			form.Location = Bounds.Location;
			form.Size = Bounds.Size;
			// The saved state is applied last, after the normal bounds are in place.
			form.WindowState = WindowState;
		}

		/// <summary>
		/// Save the window's location
		/// </summary>
		public void SaveLocation(Form form)
		{
			WindowState = form.WindowState;
			// When maximized or minimized, Bounds would describe that state, so RestoreBounds
			// keeps the normal size and position for the next restore.
			if (form.WindowState == FormWindowState.Normal)
				Bounds = form.Bounds;
			else
				Bounds = form.RestoreBounds;
		}

		/// <summary>
		/// Convert to an XML string
		/// </summary>
		public string ToXml()
		{
			// GetType gives the concrete subclass, so its extra public fields are serialized too.
			XmlSerializer serializer = Memento.CreateXmlSerializer(GetType());
			var stringWriter = new StringWriter();
			serializer.Serialize(stringWriter, this);
			return stringWriter.ToString();
		}

		#endregion
	}
}
