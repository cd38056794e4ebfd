/*
 * Saves application settings, retrying configuration and XML failures and abandoning the save on
 * I/O failure.
 */
using System;
using System.Xml;
using System.Threading;
using System.Diagnostics;
using System.Configuration;

namespace Utilities.Extensions
{
	public static class SettingsExtensions
	{
		public static void SafeSave(this ApplicationSettingsBase settings)
		{
			for (int retries = 1; ; retries++)
				try
				{
					settings.Save();
					break;
				}
				catch (Exception ex)
				{
					// Other exception types are rethrown to the caller.
					if (!(
							(ex is System.Configuration.ConfigurationException)
							|| (ex is System.IO.IOException)
							|| (ex is XmlException)
						)
					)
						throw;
					else
					{
						// With maxRetries at 3, attempts 1 and 2 sleep 10 ms and retry, and
						// attempt 3 gives up.
						const int maxRetries = 3;
						// An IOException skips the save after a single attempt, leaving only a
						// trace warning.
						if (ex is System.IO.IOException)
						{
							Trace.TraceWarning("File locked when saving Configuration file - ignoring save");
							break;
						}
						else if (retries >= maxRetries)
						{
							Trace.TraceWarning("Couldn't save configuration after three tries - ignoring save");
							break;
						}
						else
							Thread.Sleep(10);
					}
				}

		}
	}
}
