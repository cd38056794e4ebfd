using System;
using System.Linq;
using System.Windows.Forms;

namespace Synozo.Keyboarding
{
	/// <summary>
	/// Switches the keyboard (an input language of the system) to a project's keyboard while a
	/// control of that project has the focus. A project's keyboard is named by "keyboard" in the
	/// [General] section of its language settings (.lds): an installed input language's layout
	/// name (e.g. "US") or culture name (e.g. "en-US").
	/// </summary>
	public sealed class KeyboardHelper : IDisposable
	{
		private readonly Control owner;
		private readonly string projectName;

		private KeyboardHelper(Control owner, string projectName)
		{
			this.owner = owner;
			this.projectName = projectName;
			owner.Enter += owner_Enter;
		}

		/// <summary>
		/// A helper that activates the project's keyboard each time the owner gets the focus.
		/// </summary>
		public static KeyboardHelper Create(Control owner, string projectName)
		{
			return new KeyboardHelper(owner, projectName);
		}

		/// <summary>The keyboard last activated here, or null.</summary>
		public static string LastActiveKeyboard { get; private set; }

		/// <summary>
		/// The keyboard of a project; when it names none (or is not found), the system's default
		/// keyboard if useDefault is set, else null.
		/// </summary>
		public static string GetKeyboard(string projectName, bool useDefault)
		{
			ScrText scrText = projectName == null ? null : ScrTextCollection.Find(projectName);
			string keyboard = null;
			if (scrText != null && scrText.LanguageEngine != null)
				keyboard = scrText.LanguageEngine.GetParameterValue("General.keyboard");
			if (string.IsNullOrEmpty(keyboard) || FindInputLanguage(keyboard) == null)
				keyboard = useDefault ? KeyboardName(InputLanguage.DefaultInputLanguage) : null;
			return keyboard;
		}

		/// <summary>Makes the named keyboard the current input language.</summary>
		public static void ActivateKeyboard(string keyboard)
		{
			InputLanguage inputLanguage = FindInputLanguage(keyboard);
			if (inputLanguage == null)
				return;
			if (!inputLanguage.Equals(InputLanguage.CurrentInputLanguage))
				InputLanguage.CurrentInputLanguage = inputLanguage;
			LastActiveKeyboard = keyboard;
		}

		/// <summary>Activates the project's keyboard, or the system's default one.</summary>
		public static void ActivateDefaultKeyboard(string projectName)
		{
			ActivateKeyboard(GetKeyboard(projectName, true));
		}

		/// <summary>Activates this helper's project keyboard.</summary>
		public void ActivateKeyboard()
		{
			ActivateDefaultKeyboard(projectName);
		}

		public void Dispose()
		{
			owner.Enter -= owner_Enter;
		}

		private void owner_Enter(object sender, EventArgs e)
		{
			ActivateKeyboard();
		}

		private static InputLanguage FindInputLanguage(string keyboard)
		{
			if (string.IsNullOrEmpty(keyboard))
				return null;
			return InputLanguage.InstalledInputLanguages.Cast<InputLanguage>().FirstOrDefault(
				il => il.LayoutName == keyboard || il.Culture.Name == keyboard);
		}

		private static string KeyboardName(InputLanguage inputLanguage)
		{
			return inputLanguage == null ? null : inputLanguage.LayoutName;
		}
	}
}
