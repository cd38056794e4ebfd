using System.Configuration;

namespace LogosResources.My
{
	/// <summary>
	/// The user's settings of the Bible library resources: the favourite resource types and
	/// resources, and the resources assigned to each source language text, each list kept as one
	/// tab-separated string (LogosModule reads and writes them).
	/// </summary>
	internal sealed class MySettings : ApplicationSettingsBase
	{
		private static readonly MySettings defaultInstance = (MySettings)Synchronized(new MySettings());

		public static MySettings Default
		{
			get { return defaultInstance; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string TypeString
		{
			get { return (string)this["TypeString"]; }
			set { this["TypeString"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string ResourceString
		{
			get { return (string)this["ResourceString"]; }
			set { this["ResourceString"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string HEBResources
		{
			get { return (string)this["HEBResources"]; }
			set { this["HEBResources"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string ARMResources
		{
			get { return (string)this["ARMResources"]; }
			set { this["ARMResources"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string GRKResources
		{
			get { return (string)this["GRKResources"]; }
			set { this["GRKResources"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string LXXResources
		{
			get { return (string)this["LXXResources"]; }
			set { this["LXXResources"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string SYRResources
		{
			get { return (string)this["SYRResources"]; }
			set { this["SYRResources"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string OtherResources
		{
			get { return (string)this["OtherResources"]; }
			set { this["OtherResources"] = value; }
		}
	}
}
