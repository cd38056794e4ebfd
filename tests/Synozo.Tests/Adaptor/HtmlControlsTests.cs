/*
 * Tests for the HTML-backed form controls: a text box, a combo box, an editable combo box, a label
 * and a read-only text area. EditorHost.Run shows each control, waits until its predicate holds,
 * then runs the assertions. Each control keeps an HtmlEditorAdaptor as a direct child. EditorOf
 * finds that child, and IsComplete waits for its ReadyState to become "complete". Several tests
 * set Text, Font or Items before the page has loaded, to check that those values survive the load.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Adaptor;
using quavitra;
using Xunit;

namespace Synozo.Tests.Adaptor
{
	/// <summary>
	/// xUnit runs tests in one collection one after another, which matters here because these tests
	/// share the clipboard, the thread culture and the open forms.
	/// </summary>
	[Collection("UI")]
	public class HtmlControlsTests
	{
		/// <summary>
		/// Searches only the direct children, returns the first HtmlEditorAdaptor found, and
		/// returns null when there is none.
		/// </summary>
		static HtmlEditorAdaptor EditorOf(Control control)
		{
			foreach (Control child in control.Controls)
				if (child is HtmlEditorAdaptor)
					return (HtmlEditorAdaptor)child;
			return null;
		}

		/// <summary>
		/// Requires the control to have an HtmlEditorAdaptor as a direct child, because EditorOf's
		/// result is used without a null check.
		/// </summary>
		static bool IsComplete(Control control)
		{
			return EditorOf(control).ReadyState == "complete";
		}

		[Fact]
		public void TextBoxKeepsTextSetBeforeLoadingAndSelects()
		{
			var box = new HtmlTextBoxFirefox { Text = "one two" };
			EditorHost.Run(box, () => IsComplete(box), () =>
			{
				Assert.Equal("one two", box.Text);
				// In "one two", offset 4 with length 3 covers "two".
				box.Select(4, 3);
				Assert.Equal(4, box.SelectionStart);
				Assert.Equal(3, box.SelectionLength);
				box.Text = "three";
				Assert.Equal("three", box.Text);
			});
		}

		[Fact]
		public void TextBoxPasteIsCutToMaxLength()
		{
			// Trace: "abcdef" has 6 characters and the selection at index 2 covers "c", so 5
			// remain and only 2 of "XYZ" fit under MaxLength 7. The result is "abXYdef", with the
			// caret after the pasted "XY" at 2 + 2 = 4.
			var box = new HtmlTextBoxFirefox { Text = "abcdef", MaxLength = 7 };
			EditorHost.Run(box, () => IsComplete(box), () =>
			{
				box.Select(2, 1);
				Clipboard.SetText("XYZ");
				Assert.True(EditorOf(box).Paste());
				Assert.Equal("abXYdef", box.Text);
				Assert.Equal(4, box.SelectionStart);
			});
		}

		/// <summary>The page's script reports a pick by navigating; the stand-in runs no scripts.</summary>
		class PickingComboBox : HtmlEditableComboBox
		{
			/// <summary>
			/// Exposes the protected navigation handler so the test can hand it the navigation the
			/// page's script would make.
			/// </summary>
			public void PageNavigates(BeforeNavigateEventArgs e)
			{
				HtmlComboBox_BeforeNavigate(this, e);
			}
		}

		[Fact]
		public void EditableComboBoxTakesAPickedItemAsItsText()
		{
			var combo = new PickingComboBox { Text = "typed" };
			combo.Items.Add("first");
			bool picked = false;
			combo.SelectedIndexChanged += (s, e) => picked = true;
			EditorHost.Run(combo, () => IsComplete(combo), () =>
			{
				// An item added after load must still reach the page's "comboitems" element and
				// must leave the typed text unchanged.
				combo.Items.Add("second");
				Assert.Equal("typed", combo.Text);
				Assert.Contains("value=\"second\"", EditorOf(combo).DocumentHTML.GetElementByID("comboitems").innerHTML);
				// The picked value comes after '?' in URL-escaped form, so "%20" becomes the space
				// in "second one". Setting Cancel shows that the handler swallows the navigation.
				var args = new BeforeNavigateEventArgs("http://somehost/combochanged.php?second%20one");
				combo.PageNavigates(args);
				Assert.True(args.Cancel);
				Assert.True(picked);
				Assert.Equal("second one", combo.Text);
				combo.Select(1, 2);
				Assert.Equal(1, combo.SelectionStart);
				Assert.Equal(2, combo.SelectionLength);
			});
		}

		[Fact]
		public void ComboBoxShowsItsItemsAndText()
		{
			var combo = new HtmlComboBox();
			combo.Items.Add("red");
			combo.Items.Add("blue");
			combo.Text = "blue";
			EditorHost.Run(combo, () => IsComplete(combo), () =>
			{
				Assert.Equal("blue", combo.Text);
				combo.Text = "red";
				Assert.Equal("red", combo.Text);
			});
		}

		[Fact]
		public void LabelGivesBackTheTextItWasGiven()
		{
			var label = new HtmlLabel { Text = "a < b & c" };
			EditorHost.Run(label, () => IsComplete(label), () =>
			{
				Assert.Equal("a < b & c", label.Text);
			});
		}

		[Fact]
		public void LabelFontSizeIsWrittenTheSameInEveryCulture()
		{
			// Saved so the finally block can put the test thread's culture back for the tests that
			// follow.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			var label = new HtmlLabel { Text = "x" };
			EditorHost.Run(label, () => IsComplete(label), () =>
			{
				// German formatting writes 10.5 as "10,5", so the assertion below fails unless the
				// font size is formatted without regard to the current culture.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				try
				{
					label.Font = new Font("Arial", 10.5f);
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = culture;
				}
				string html = EditorOf(label).HtmlDocument2.GetBody().innerHTML;
				Assert.Contains("10.5pt", html);
			});
		}

		[Fact]
		public void ReadonlyTextAreaShowsTextAndHighlightsARange()
		{
			var area = new HtmlHighlightableReadonlyTextArea { Multiline = true, Text = "alpha beta" };
			EditorHost.Run(area, () => IsComplete(area), () =>
			{
				Assert.Equal("alpha beta", area.Text);
				// Offsets 6 to 9 of "alpha beta" are "beta". The highlight only wraps it in a
				// styled span, so Text comes back unchanged.
				area.HighlightText(6, 4, "yellow");
				Assert.Equal("alpha beta", area.Text);
				Assert.Contains("background-color: yellow;\">beta</span>", EditorOf(area).HtmlDocument2.GetBody().innerHTML);
			});
		}

		[Fact]
		public void ReadonlyTextAreaKeepsMarkupCharactersItHighlightsAndAFontSetBeforeLoading()
		{
			// The font is set before loading and must show up as "font-size: 15;". The entities in
			// Text display as "x <b> y", and highlighting offsets 2 to 4 ("<b>") must keep those
			// as characters rather than turning them into a tag.
			var area = new HtmlHighlightableReadonlyTextArea { Multiline = true, Text = "x &lt;b&gt; y", Font = new Font("Arial", 15f) };
			EditorHost.Run(area, () => IsComplete(area), () =>
			{
				Assert.Contains("font-size: 15;", EditorOf(area).HtmlDocument2.GetBody().outerHTML);
				area.HighlightText(2, 3, "yellow");
				Assert.Equal("x <b> y", area.Text);
			});
		}
	}
}
