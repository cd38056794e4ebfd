/*
 * Keeps focus and caret state consistent for an HTML editor placed on a form. Fix attaches an
 * instance to the editor's ReadyStateChanged, Enter and Leave events. Activation stays disabled
 * until a load goes from "loading" to "complete", which then requests document activation. On
 * Enter, when the enter/leave count is one, a pending activation runs and the caret of the
 * previously activated fixer on the same form, tracked in the static lastActivated, is hidden.
 * Caret access goes through IDisplayServices and is skipped for the Firefox editor.
 */
using System.Windows.Forms;
using quavitra;
//--------------------------------
// HtmlEditorFocusFixer
// A helper class to fix occasional focus issues used by
// GUIs with an HtmlEditor.
//--------------------------------
namespace quavitra {
	public class HtmlEditorFocusFixer {
		readonly Adaptor.IHtmlEditorAdaptor htmlEditor;
		Form myForm;
		readonly Control myControl;
		IHTMLCaret myCaret;
		bool needActivateDocument;
		bool needCaretShow;
		bool loadingInProgress;
		int enterLeaveCount;
		static HtmlEditorFocusFixer lastActivated;
		public static void Fix(HtmlEditorAdaptor htmlEditor, Control control) {
			// The instance is not stored; the handlers subscribed in the constructor keep it
			// reachable through the editor.
			new HtmlEditorFocusFixer(htmlEditor, control);
		}
		HtmlEditorFocusFixer(HtmlEditorAdaptor htmlEditor, Control control) {
			this.htmlEditor = htmlEditor;
			htmlEditor.ReadyStateChanged += htmlEditor_ReadyStateChanged;
			htmlEditor.Enter += htmlEditor_Enter;
			htmlEditor.Leave += htmlEditor_Leave;
			htmlEditor.IsActivationEnabled = false;
			myControl = control;
		}
		void FindForm() {
			if (myForm == null) {
				var aForm = myControl;
				// Walks up Parent links until a Form is found; if none is found, myForm stays null
				// and the search repeats on the next call.
				while (aForm != null && aForm as Form == null) {
					aForm = aForm.Parent;
				}
				if (aForm != null) {
					myForm = aForm as Form;
				}
			}
		}
		/// <summary>
		/// Returns true only when a caret is found and visible; an already cached caret returns
		/// true without checking visibility.
		/// </summary>
		bool FindCaret() {
			if (myCaret != null) {
				return true;
			}
			if (htmlEditor.Control as Adaptor.FirefoxHtmlEditor != null) {
				return false;
			}
			var doc = htmlEditor.Document;
			var svcs = (IDisplayServices)doc;
			if (svcs == null) {
				return false;
			}
			svcs.GetCaret(out myCaret);
			if (myCaret == null) {
				return false;
			}
			bool visible;
			myCaret.IsVisible(out visible);
			return visible;
		}
		void HideCaret() {
			if (FindCaret()) {
				myCaret.Hide();
				needCaretShow = true;
			}
		}
		void ShowCaretIfNecessary() {
			if (needCaretShow) {
				if (FindCaret()) {
					myCaret.Show(fScrollIntoView: false);
				}
				needCaretShow = false;
			}
		}
		void ActivateIfNecessary() {
			if (enterLeaveCount == 1) {
				FindForm();
				if (needActivateDocument) {
					if (lastActivated != null && lastActivated.myForm == myForm && lastActivated != this) {
						//if lastActivated.myForm == myForm && there is more than one HtmlEditor, hide others caret.
						lastActivated.HideCaret();
					}
					// If ActivateDocument fails, needActivateDocument stays set so the next Enter
					// retries.
					needActivateDocument = !htmlEditor.ActivateDocument();
					lastActivated = this;
				}
				else {
					lastActivated = null;
				}
				ShowCaretIfNecessary();
			}
		}
		void htmlEditor_Enter(object sender, System.EventArgs e) {
			enterLeaveCount++;
			ActivateIfNecessary();
		}
		void htmlEditor_Leave(object sender, System.EventArgs e) {
			enterLeaveCount--;
		}
		void htmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e) {
			if (e.ReadyState == "loading") {
				if (lastActivated == this) {
					lastActivated = null;
				}
				loadingInProgress = true;
				htmlEditor.IsActivationEnabled = false;
				// Cleared because a cached caret belongs to the document being replaced.
				myCaret = null;
			}
			else if (e.ReadyState == "complete" && loadingInProgress) {
				loadingInProgress = false;
				htmlEditor.IsActivationEnabled = true;
				needActivateDocument = true;
				ActivateIfNecessary();
			}
		}
	}
}
