namespace SOLTATRO.FieldWorks.FwCoreDlgs
{
	using System.ComponentModel;
	using System.Globalization;
	using System.Resources;

	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	internal class FWCoreDlgsErrors
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal FWCoreDlgsErrors()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (ReferenceEquals(resourceMan, null))
				{
					ResourceManager temp = new ResourceManager("SOLTATRO.FieldWorks.FwCoreDlgs.FWCoreDlgsErrors", typeof(FWCoreDlgsErrors).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string kstidemptyName { get { return ResourceManager.GetString("kstidemptyName", resourceCulture); } }
		internal static string kstidFindRepVariableWs { get { return ResourceManager.GetString("kstidFindRepVariableWs", resourceCulture); } }
		internal static string kstidinSurrogateRange { get { return ResourceManager.GetString("kstidinSurrogateRange", resourceCulture); } }
		internal static string kstidlongCodepoint { get { return ResourceManager.GetString("kstidlongCodepoint", resourceCulture); } }
		internal static string kstidMultipleWs { get { return ResourceManager.GetString("kstidMultipleWs", resourceCulture); } }
		internal static string kstidmustEnterDecomp { get { return ResourceManager.GetString("kstidmustEnterDecomp", resourceCulture); } }
		internal static string kstidnumericDashDigit { get { return ResourceManager.GetString("kstidnumericDashDigit", resourceCulture); } }
		internal static string kstidnumericDotDigit { get { return ResourceManager.GetString("kstidnumericDotDigit", resourceCulture); } }
		internal static string kstidnumericMalformedFraction { get { return ResourceManager.GetString("kstidnumericMalformedFraction", resourceCulture); } }
		internal static string kstidnumericSlashDigit { get { return ResourceManager.GetString("kstidnumericSlashDigit", resourceCulture); } }
		internal static string kstidoutsidePua { get { return ResourceManager.GetString("kstidoutsidePua", resourceCulture); } }
		internal static string kstidshortCodepoint { get { return ResourceManager.GetString("kstidshortCodepoint", resourceCulture); } }
		internal static string kstidzeroCodepoint { get { return ResourceManager.GetString("kstidzeroCodepoint", resourceCulture); } }
	}
}
