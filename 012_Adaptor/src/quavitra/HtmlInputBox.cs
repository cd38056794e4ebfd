using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Adaptor;
using NetLoc;

namespace quavitra
{
	/// <summary>
	/// What HtmlTextBox and HtmlEditableComboBox share: a page in the HTML editor holding one input
	/// element, its font and zoom, and the keys and context menu their edit designers pass on.
	/// </summary>
	public abstract class HtmlInputBox : ContainerControl
	{
		protected HtmlEditorAdaptor _htmlEditor;
		private Font _unzoomedFont;

		/// <summary>Raised when Alt+X is pressed in the box.</summary>
		public event EventHandler AltXDown;

		/// <summary>The page's input element, or null while there is none.</summary>
		protected abstract IHTMLElement InputElement { get; }

		protected bool IsInputReady
		{
			get { return _htmlEditor != null && _htmlEditor.ReadyState == "complete" && InputElement != null; }
		}

		public bool IsFirefox
		{
			get { return utils.IsFirefox(_htmlEditor); }
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				_unzoomedFont = null;
				if (IsInputReady)
					ApplyFont(Font);
			}
		}

		protected void ApplyFont(Font font)
		{
			IHTMLStyle style = InputElement.style;
			style.SetFontSize(font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt");
			style.SetFontFamily(font.FontFamily.Name);
		}

		public void ZoomLarger()
		{
			Zoom(Font.SizeInPoints + 1);
		}

		public void ZoomSmaller()
		{
			if (Font.SizeInPoints > 6)
				Zoom(Font.SizeInPoints - 1);
		}

		/// <summary>Back to the font last set from outside.</summary>
		public void ZoomActual()
		{
			if (_unzoomedFont != null)
				Font = _unzoomedFont;
		}

		private void Zoom(float size)
		{
			Font unzoomed = _unzoomedFont ?? Font;
			Font = new Font(Font.FontFamily, size, Font.Style);
			_unzoomedFont = unzoomed;
		}

		/// <summary>Raises KeyDown for Enter; true when a handler took the key.</summary>
		public bool EnterPressed()
		{
			var args = new KeyEventArgs(Keys.Return);
			OnKeyDown(args);
			return args.Handled || args.SuppressKeyPress;
		}

		/// <summary>Moves the focus to the next (or previous) control, as Tab does.</summary>
		public void Tab(bool forward)
		{
			Control container = (Control)FindForm() ?? Parent;
			if (container != null)
				container.SelectNextControl(this, forward, true, true, true);
		}

		public void AltX()
		{
			if (AltXDown != null)
				AltXDown(this, EventArgs.Empty);
		}

		/// <summary>Shows the box's context menu (Cut, Copy, Paste) at the mouse.</summary>
		public void ShowContextMenu()
		{
			ContextMenuStrip menu = ContextMenuStrip;
			if (menu == null)
			{
				menu = new ContextMenuStrip();
				menu.Items.Add(Localizer.Str("Cut"), null, (s, e) => _htmlEditor.Cut());
				menu.Items.Add(Localizer.Str("Copy"), null, (s, e) => _htmlEditor.Copy());
				menu.Items.Add(Localizer.Str("Paste"), null, (s, e) => _htmlEditor.Paste());
				ContextMenuStrip = menu;
			}
			menu.Show(this, PointToClient(Cursor.Position));
		}
	}
}
