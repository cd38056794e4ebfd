/*
 * Runs the modal input box through Ui.Run, a sequence of step functions that return false while
 * what they wait for is not there yet. Show and the button clicks are posted with BeginInvoke, so
 * their modal loops and message boxes run inside the message loop instead of blocking a step.
 * Results land in captured locals, which are checked once the steps are done.
 */
using System.Linq;
using System.Windows.Forms;
using HelpSystem;
using Xunit;

namespace Synozo.Tests.HelpSystem
{
	[Collection("UI")]
	public class InputBoxTests : System.IDisposable
	{
		private readonly HelpFile help = new HelpFile();

		public void Dispose()
		{
			help.Dispose();
		}

		/// <summary>The input box while it is open (Show is modal).</summary>
		static TextInputBoxForm Box()
		{
			// Gives null once the box has closed, which the last step of each run waits for.
			return Ui.Open<TextInputBoxForm>();
		}

		/// <summary>
		/// The check or refusal happens only when the posted click runs, after this step has
		/// already reported done.
		/// </summary>
		static bool Type(string text)
		{
			TextInputBoxForm box = Box();
			box.FieldText = text;
			box.BeginInvoke((MethodInvoker)(() => Ui.Find<Button>(box, "uiOK").PerformClick()));
			return true;
		}

		/// <summary>Closes the message box the input box shows, keeping its text.</summary>
		static bool CloseMessage(System.Collections.Generic.List<string> messages)
		{
			// Found by type name among the open forms; the step returns false while none is open.
			Form message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
			if (message == null)
				return false;
			messages.Add(global::Synozo.Tests.Synozo.Import.MessageBoxes.Text(message));
			message.Close();
			return true;
		}

		[Fact]
		public void InputBoxReturnsTheTypedTextAndRefusesWhatIsTooLongOrInvalid()
		{
			var owner = new Form();
			string result = "not shown";
			var messages = new System.Collections.Generic.List<string>();
			Ui.Run(owner,
				() =>
				{
					// Starting text old, a limit of 5 characters, and a check that returns a
					// message to refuse a name or null to accept it.
					owner.BeginInvoke((MethodInvoker)(() => result = InputBoxForm.Show(owner, "New name:", "Rename", "old", null, "", "", 5,
						name => name.Contains(" ") ? "No spaces, please." : null)));
					return true;
				},
				() => Box() != null && Box().FieldText == "old",
				() => Type("much too long"),
				() => CloseMessage(messages),
				() => Type("a b"),
				() => CloseMessage(messages),
				() => Box() != null && Type("ab"),
				() => Box() == null);

			Assert.Equal("ab", result);
			Assert.Equal(2, messages.Count);
			// much too long breaks the limit; a b fits the limit but the check refuses it.
			Assert.Contains("5", messages[0]);
			Assert.Contains("No spaces, please.", messages[1]);
		}

		[Fact]
		public void HelpBoxOfAnInputBoxOffersTheTopicsTaggedForItAndShowsItsGuide()
		{
			// A guide the user closed stays hidden for its form (a setting kept between runs).
			global::HelpSystem.Properties.Settings.Default.HiddenGuides = new System.Collections.Specialized.StringCollection();
			// form: and guide: tags tie a topic or a guide to the form name passed last to Show,
			// so the OtherDialog topic stays out.
			help.Add("What may a name hold?", "Letters and digits.", "form:RenameDialog");
			help.Add("Other topic", "Not for this box.", "form:OtherDialog");
			help.Add("Renaming", "{guidestep:uiOK|1} Click OK when done.", "guide:RenameDialog");
			var owner = new Form();
			string result = "not shown";
			Ui.Run(owner,
				() =>
				{
					owner.BeginInvoke((MethodInvoker)(() => result = InputBoxForm.Show(owner, "New name:", "Rename", "old", null, "Type the new name.", "RenameDialog")));
					return true;
				},
				() => Ui.Open<GuideForm>() != null && Ui.PageText(Ui.Open<GuideForm>(), "uiHtmlEditor").Contains("Click OK when done."),
				() =>
				{
					// The guide's step points at the OK button of the box.
					Assert.Single(Box().Controls.Find("GuideStepControl", true));
					Assert.Equal("Type the new name.", Ui.Find<TextBox>(Box().HelpBoxControl, "uiTextBox").Text);
					LinkLabel moreHelp = Ui.Find<LinkLabel>(Box().HelpBoxControl, "uiMoreHelp");
					Assert.True(moreHelp.Visible);
					// LinkLabel has no public way to raise LinkClicked, so its protected
					// OnLinkClicked is called through reflection.
					typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
						.Invoke(moreHelp, new object[] { new LinkLabelLinkClickedEventArgs(moreHelp.Links[0]) });
					return true;
				},
				() => Ui.Open<HelpBrowserForm>() != null && Ui.PageText(Ui.Open<HelpBrowserForm>(), "uiBrowser").Contains("Letters and digits."),
				() =>
				{
					Assert.DoesNotContain("Not for this box.", Ui.PageText(Ui.Open<HelpBrowserForm>(), "uiBrowser"));
					Box().BeginInvoke((MethodInvoker)(() => Ui.Find<Button>(Box(), "uiCancel").PerformClick()));
					return true;
				},
				() => Box() == null);

			Assert.Null(result);
		}
	}
}
