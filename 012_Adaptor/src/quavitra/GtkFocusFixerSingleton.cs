using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Utilities;
using Adaptor;

namespace quavitra
{
	/// <summary>
	/// Singleton so only sets up a message filter once and so can store references to all disposables in once location.
	/// </summary>
	internal class GtkFocusFixerSingleton : IMessageFilter
	{
		/// <summary>
		/// Created during type initialization, so on non-Windows the message filter is registered
		/// once, before the first Get call returns.
		/// </summary>
		static GtkFocusFixerSingleton _singletonInstance = new GtkFocusFixerSingleton();

		private const int WM_SETFOCUS = 0x0007;
		private const int WM_ENTERIDLE = 0x0121;

		private Adaptor.FirefoxHtmlEditor _focusedEditor;
		private Control _currentControl;
		/// <summary>
		/// Non-public field looked up by name through reflection; it is only used on the
		/// non-Windows path, in the message filter.
		/// </summary>
		FieldInfo hasFocusField = typeof(Control).GetField("has_focus", BindingFlags.NonPublic | BindingFlags.Instance);

		/// <summary>
		/// Entries are matched exactly against GetType().ToString(), so nested types need the '+'
		/// form and subclasses of a listed type do not match.
		/// </summary>
		private string[] controlsThatRemoveFocus = new[]
		    {
		        "Utilities.EnterTextBox",
		        "Utilities.SafeComboBox",
				"Synozo.ScriptureEditor.HtmlScrTextBox",
				"Synozo.ScriptureEditor.SearchScrTextBox",
		        "HelpSystem.GuideStepControl",
		        typeof (TextBox).ToString(),
		        typeof (RadioButton).ToString(),
		        typeof (ComboBox).ToString(),
		        typeof (CheckBox).ToString(),
		        typeof (DataGridView).ToString(),
				"Synozo.BiblicalTerms.BiblicalTermsGridControl",
                "System.Windows.Forms.ToolStripComboBox+ToolStripComboBoxControl",
                typeof(ToolStripTextBox).ToString(),
                "System.Windows.Forms.ToolStripTextBox+ToolStripTextBoxControl"
		    };
		private GtkFocusFixerSingleton()
		{
			// Mono uses its own MessageFilter mechanism. On X11, we need to set the input focus explicitly.
			if (Gecko.Xpcom.IsWindows)
			    return;

			// Nothing here removes the filter, so the singleton stays registered for the life of
			// the application.
			Application.AddMessageFilter(this);
		}

		public static GtkFocusFixerSingleton Get()
		{
			return _singletonInstance;
		}

		public void Add(Adaptor.FirefoxHtmlEditor htmlEditor)
		{
			// There is no need to do anything here on Windows - the fact that the embedded gecko control keeps track of its own focus 
			// just works for us for embedded controls in dialogs. There is weirdities with embedded controls in the Synozo main window
			// but this code is not meant to be used for this scenario. The intension of this class was to work against Gecko forcing focus when
			// it should not.
			if (Gecko.Xpcom.IsWindows)
				return;
		}

		public void Remove(Adaptor.FirefoxHtmlEditor htmlEditor)
		{
			// Similar to scenario above, no need to do anything here on Windows.
			if (Gecko.Xpcom.IsWindows)
				return;

			// Only the editor currently tracked clears the reference; removing any other editor
			// leaves focus tracking unchanged.
			if (_focusedEditor == htmlEditor)
				_focusedEditor = null;
		}


		/// <summary>
		/// Records the input focus so it can be set later. Because the actual focus is set on a Control
		/// proper calls must be matched between c# control and proper gecko control.
		/// </summary>
		public void RecordInputFocus(Adaptor.FirefoxHtmlEditor htmlEditor)
		{
			// Similar to scenario above, no need to do anything here on Windows.
			if (Gecko.Xpcom.IsWindows)
				return;

			// Save a reference to the entry with the focus
			_focusedEditor = htmlEditor;

			// An editor that is not on a form makes the main form drop one activate message before
			// focus is set.
			if (_focusedEditor.FindForm() == null)
				IgnoreNextActivateMessages(1);
			// Set the master WM-focus window to an invisible window created by an auxilliary X11 display. Input Focus will
			// be assigned by the message filter.
			_focusedEditor.SetInputFocus();
		}

		public void RemoveInputFocus(Adaptor.FirefoxHtmlEditor htmlEditor)
		{
			// Similar to scenario above, no need to do anything here on Windows.
			if (Gecko.Xpcom.IsWindows)
				return;

			// Just ignore calls from controls we don't know about
			if (htmlEditor != _focusedEditor)
				return;

			// The editor releases its X11 focus before the reference is dropped, because the call
			// needs the tracked editor.
			_focusedEditor.RemoveInputFocus();

			// Remove the reference to the entry with the focus
			_focusedEditor = null;
		}

		/// <summary>
		/// Return reference to the control that last had focus, null if nothing is currently focused
		/// </summary>
		public FirefoxHtmlEditor CurrentInputFocus
		{
			// Null after Remove, RemoveInputFocus, or after the message filter takes focus away.
			get { return _focusedEditor; }
		}


		/// <summary>
		/// Mono sends an unavoidable activate message to our control even if we stop keeping track of active and 
		/// focused editors. We need to find the form and ignore this message.
		/// </summary>
		protected void IgnoreNextActivateMessages(int numberToIgnore)
		{
			// Main window should be the first open form
            var mainWindow = Application.OpenForms[0];
			// An empty OpenForms collection makes the index above throw.
			var mainType = mainWindow.GetType();
			// Matched by full type name; any other main form is left untouched.
			if (mainType.ToString() == "Synozo.MainForm")
			{
				var _dropNextActivateField = mainType.GetField("_dropNextActivate", BindingFlags.NonPublic | BindingFlags.Instance);
                // Sets the count rather than adding to it, so any earlier pending value is
                // replaced.
                _dropNextActivateField.SetValue(mainWindow, numberToIgnore);
			}
		}

		/// <summary>
		/// Sometimes we need to stop the error cursor from forming by removing the input focus.
		/// </summary>
		protected void RemoveInputFocus()
		{
			if (_focusedEditor == null)
				return;

			// With no tracked control, IntPtr.Zero is passed and focus reverts to the root window.
			var currentWindow = _currentControl != null ? _currentControl.Handle : IntPtr.Zero;
			var display = NativeReplacements.MonoGetDisplayHandle();
			NativeX11Methods.XSetInputFocus(display, NativeReplacements.MonoGetX11Window(currentWindow), NativeX11Methods.RevertTo.Root, IntPtr.Zero);

			_focusedEditor = null;
		}

		#region IMessageFilter Members

		/// <summary>
		/// Watches messages that signal focus events and removes the input focus from the gecko control when
		/// one of the listed controls gets the focus.
		/// An input focus is established on a window controlled by an auxilliary X11 display. These messages are issued by
		/// actions such as mouse clicks which do not support a WM-Specific focues mechanism.
		/// </summary>
		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			
			// We should never get here on Windows.
			if (Gecko.Xpcom.IsWindows)
				throw new ApplicationException("Programmer error this code should not be used on Windows");

			// Just ignore focus events if we're not holding onto a reference to a focused
			// entrybox.
			if (_focusedEditor == null)
				return false;

			// Focus is queried for every message while an editor is tracked, including messages
			// the switch ignores.
			var hwndFocus = NativeReplacements.GetFocus();
			var controlWithFocus = Control.FromHandle(hwndFocus);
            // Handle focus and idle messages the same way
            switch (m.Msg)
            {
                case WM_SETFOCUS:
                case WM_ENTERIDLE:
                    // Acts only when focus moves to a different control, so repeated idle messages
                    // for the same control do nothing.
                    if (controlWithFocus != null && _currentControl != controlWithFocus)
                    {
                        _currentControl = controlWithFocus;
                        // Special case, we don't want the focused editor to produce an error cursor when a shortcut control gets focus.
                        if (controlsThatRemoveFocus.Contains(_currentControl.GetType().ToString()))
                        {
                            // Work around Mono's Gtk focus infrastructure: clear the has_focus field with reflection so
                            // the editor does not attempt to focus itself again.
                            for (Control control = _focusedEditor; control != null; control = control.Parent)
                                hasFocusField.SetValue(control, false);
                            // Clears _focusedEditor, so later messages return early until
                            // RecordInputFocus is called again.
                            RemoveInputFocus();
                        }
                    }
                    break;

            }
			// Always false, so every message still reaches its normal handler; the filter only
			// observes.
			return false;
		}

		#endregion
	}
}
