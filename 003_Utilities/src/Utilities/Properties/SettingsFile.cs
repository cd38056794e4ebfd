namespace Utilities.Properties 
{
	
	// This class allows you to handle specific events on the settings class:
	//  The SettingChanging event is raised before a setting's value is changed.
	//  The PropertyChanged event is raised after a setting's value is changed.
	//  The SettingsLoaded event is raised after the setting values are loaded.
	//  The SettingsSaving event is raised before the setting values are saved.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
	public sealed partial class Settings 
	{
		public Settings()
		{
			this.SettingsLoaded += new System.Configuration.SettingsLoadedEventHandler(this.Settings_SettingsLoaded);
		}

		private void Settings_SettingsLoaded(object sender, System.Configuration.SettingsLoadedEventArgs e)
		{
			// UpgradeNeeded defaults to True in a fresh user settings file, so values are copied
			// from the previous version once. The flag is then cleared and saved so the upgrade
			// does not repeat. Upgrade reloads the values and clearing the flag loads them again,
			// which raises this event anew: upgrading keeps that from starting another upgrade.
			if (UpgradeNeeded && !upgrading)
			{
				upgrading = true;
				Upgrade();
				UpgradeNeeded = false;
				this.Save();
				upgrading = false;
			}
		}

		private bool upgrading;

		private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) 
		{
		}
		
		private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) 
		{
		}
	}
}
