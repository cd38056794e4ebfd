using System.Windows.Forms;
using NetLoc;
using Synozo.SafeMode;

namespace Synozo
{
	/// <summary>
	/// The main window's jobs on the program's services: the Internet switch, simplified menus
	/// (turning them on and off, and marking the items they hide) and the check for updates.
	/// </summary>
	public static class ServiceJobs
	{
		/// <summary>
		/// Blocks Internet access (the marker file of InternetDisabler), stopping a download of
		/// updates under way, or allows it again.
		/// </summary>
		public static void ToggleInternetAccess(ToolStripMenuItem item)
		{
			InternetDisabler.Active = !InternetDisabler.Active;
			if (InternetDisabler.Active)
				BITSUpdater.Cancel();
			item.Checked = InternetDisabler.Active;
		}

		public static void ToggleSimplifiedMenus(ToolStripMenuItem item)
		{
			SafeModeManager.Default.SafeMode = !SafeModeManager.Default.SafeMode;
			item.Checked = SafeModeManager.Default.SafeMode;
		}

		/// <summary>
		/// Starts marking the items simplified menus hide (a right click on an item marks or
		/// unmarks it), or ends it and saves the user's list.
		/// </summary>
		public static void ToggleEditSimplifiedMenus(ToolStripMenuItem item, MenuStrip menu)
		{
			if (SafeModeEditAdapter.InEditMode)
			{
				SafeModeEditAdapter.StopEditFunctionality();
				SafeModeManager.Default.Save();
			}
			else
			{
				SafeModeEditAdapter.StoreRelevantComponents(menu.FindForm());
				SafeModeEditAdapter.StartEditFunctionalityFor(SafeModeManager.Default);
			}
			HookRightClicks(menu, SafeModeEditAdapter.InEditMode);
			item.Checked = SafeModeEditAdapter.InEditMode;
		}

		private static void HookRightClicks(ToolStrip strip, bool hook)
		{
			strip.MouseDown -= Strip_MouseDown;
			if (hook)
				strip.MouseDown += Strip_MouseDown;
			foreach (ToolStripItem item in strip.Items)
			{
				ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
				if (dropDownItem != null)
					HookRightClicks(dropDownItem.DropDown, hook);
			}
		}

		private static void Strip_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && SafeModeEditAdapter.InEditMode)
				SafeModeEditAdapter.ControlRightClicked((ToolStrip)sender, e.Location);
		}

		/// <summary>
		/// Shows the updates there are for this version (UpdaterForm) and downloads them in the
		/// background (BITSUpdater), which asks for a restart when they are in. While Internet access
		/// is off the check fails, as the update list's cache would otherwise answer.
		/// </summary>
		public static void CheckForUpdates(IWin32Window owner)
		{
			if (!InternetDisabler.Active && UpdaterForm.CheckForUpdateSync(UpdateInfo.Priorities.Normal))
				BITSUpdater.CheckForUpdateAsync();
			else
				MessageBox.Show(owner, Localizer.Str("Synozo could not reach the update server."), Localizer.Str("Software Updates"));
		}
	}
}
