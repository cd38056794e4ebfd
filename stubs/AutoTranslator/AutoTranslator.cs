// Stands in for the online machine-translation service that HelpManager.CreateTranslation asks to
// translate a help topic. The service can't be had here, so every request is refused.
using System;

namespace HelpSystem
{
	public static class AutoTranslator
	{
		/// <summary>Always throws: no translation service is reachable.</summary>
		public static string TranslateText(string fromLanguage, string toLanguage, string text)
		{
			throw new NotSupportedException("No machine-translation service is available (" + fromLanguage + " to " + toLanguage + ").");
		}
	}
}
