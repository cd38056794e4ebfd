/*
 * Downloads an XML list of product updates from a configured URL, deserializes it, caches it for
 * an hour and filters it against the installed products given to Setup. Setup runs first so that
 * UpdateUrl and CurrentProducts are filled. GetUpdates calls GetUpdateInfo, which fetches over
 * HTTP through GetUpdateInfoXml when the cache is empty or stale. DoesUpdateApply decides per
 * product using CompareVersions, which compares dotted numeric versions part by part. A failed
 * fetch leaves an empty update list and sets LastQuerySuccessful to false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace Synozo
{
	/// <summary>
	/// Container for all the update information we download from the update server.
	/// </summary>
	[XmlRoot("UpdateInfo")]
	public class UpdateInfo
	{
		private static string __updateUrl;

		#region SetupData class
		/// ------------------------------------------------------------------------------------
		[XmlRoot("Update")]
		public class Update
		{
			[XmlAttribute]
			public Priorities Priority = Priorities.Normal;
			[XmlAttribute]
			public string Product;
			[XmlAttribute]
			public string Version;
			[XmlElement("AppliesToMin")]
			public string AppliesToMin;
			[XmlElement("AppliesToMax")]
			public string AppliesToMax;
			[XmlElement("Description")]
			public List<Description> Descriptions = new List<Description>();
			[XmlElement]
			public List<string> Website = new List<string>();
			[XmlElement("UpdateFile")]
			public List<UpdateFile> UpdateFile = new List<UpdateFile>();
		}

		/// ------------------------------------------------------------------------------------
		public enum Priorities
		{
			/// <summary>
			/// Declared in ascending order; GetUpdates compares priorities numerically, so a
			/// minimum of Normal also admits Important, Critical and Blocker.
			/// </summary>
			Optional,
			Normal,
			Important,
			Critical,
			Blocker
		};

		/// ------------------------------------------------------------------------------------
		[XmlRoot("Description")]
		public class Description
		{
			/// <summary>
			/// Stays "en" when the XML omits the attribute.
			/// </summary>
			[XmlAttribute]
			public string LangId = "en";
			[XmlText]
			public string Text;
		}

		/// ------------------------------------------------------------------------------------
		public class UpdateFile
		{
			[XmlAttribute]
			public string FileName;
			[XmlAttribute]
			public string Signature;
			/// <summary>
			/// The element's text is the download address.
			/// </summary>
			[XmlText]
			public string Url;
		}

		/// ------------------------------------------------------------------------------------
		public class Product
		{
			public Product(string name, string version)
			{
				Name = name;
				Version = version;
			}

			public string Name;
			public string Version;
		}
		#endregion

		[XmlElement("Update")]
		public List<Update> Updates;
		/// <summary>
		/// Installed products to check; Setup replaces this list.
		/// </summary>
		public static List<Product> CurrentProducts = new List<Product>();
		public static bool LastQuerySuccessful = false;
		public static string AppName = "";
		public static XmlSerializer Serializer = new XmlSerializer(typeof(UpdateInfo));
		/// <summary>
		/// Cached result, together with lastServerAccess, the time of the last successful fetch;
		/// GetUpdateInfo fetches again once that time is more than an hour old.
		/// </summary>
		private static UpdateInfo updateInfo;
		private static DateTime lastServerAccess;

		public static string UpdateUrl
		{
			get
			{
				// Every read of the URL first calls InternetDisabler.VerifySafety.
				InternetDisabler.VerifySafety();
				return __updateUrl;
			}
			set { __updateUrl = value;}
		}
		/// ------------------------------------------------------------------------------------
		public static void Setup(string appName, string updateUrl, params Product[] currentProducts)
		{
			AppName = appName;
			UpdateUrl = updateUrl;
			CurrentProducts = new List<Product>(currentProducts);
		}

		/// ------------------------------------------------------------------------------------
		public static List<Update> GetUpdates(Priorities minPriority)
		{
			List<Update> updates = new List<Update>();

			// For each product only the first qualifying update in server order is kept, so each
			// product adds at most one entry.
			foreach (Product item in CurrentProducts)
			{
				foreach (Update update in GetUpdateInfo().Updates)
				{
					if (update.Priority >= minPriority && DoesUpdateApply(update, item))
					{
						updates.Add(update);
						break;
					}
				}
			}

			return updates;
		}

		/// ------------------------------------------------------------------------------------
		public static UpdateInfo GetUpdateInfo()
		{
			// lastServerAccess is set only on success, so after a failure the next call tries the
			// server again instead of keeping the empty result for an hour.
			if (updateInfo == null || lastServerAccess.AddHours(1) < DateTime.Now)
			{
				try
				{
					string xmlString = GetUpdateInfoXml(UpdateUrl);
					// A 204 response yields a null string, which StringReader rejects, so that
					// case also ends in the catch block.
					updateInfo = Serializer.Deserialize(new StringReader(xmlString)) as UpdateInfo;
					lastServerAccess = DateTime.Now;
					LastQuerySuccessful = true;
				}
				catch (Exception e)
				{
					Trace.TraceWarning("Attempt to get update information failed - " + e.Message);
					updateInfo = new UpdateInfo();
					updateInfo.Updates = new List<Update>();
					LastQuerySuccessful = false;
				}
			}

			return updateInfo;
		}

		/// ------------------------------------------------------------------------------------
		public static bool DoesUpdateApply(Update update, Product product)
		{
			// Product names must match exactly.
			if (update.Product != product.Name)
				return false;

			// If an update has a maximum value set, then check to see if this machine
			// has a version in between before and the maximum version.
			if (!string.IsNullOrEmpty(update.AppliesToMax))
			{
				// With AppliesToMax set, any installed version up to and including the maximum
				// qualifies, even one at or above the update's own version; without it, the
				// installed version must be strictly older than the update. Example: installed 7.1
				// with update 7.2 and no maximum gives a negative comparison, so the check passes.
				if (CompareVersions(product.Version, update.AppliesToMax) > 0)
					return false;
			}
			else if (CompareVersions(product.Version, update.Version) >= 0)
			{
				// Check the machine's version against the update version. The machine's version
				// must be less than the update's version.
				return false;
			}

			// A minimum, when given, is inclusive.
			if (!string.IsNullOrEmpty(update.AppliesToMin) &&
				CompareVersions(product.Version, update.AppliesToMin) < 0)
			{
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		private static string GetUpdateInfoXml(string updateUrl)
		{
			InternetDisabler.VerifySafety();
			HttpWebRequest request = WebRequest.Create(updateUrl) as HttpWebRequest;
			request.Accept = "text/xml,text/plain,text/html";
			request.UserAgent = "Synozo/7.0";
			request.Headers[HttpRequestHeader.AcceptCharset] = "utf-8,ISO-8859-1";
			// The timeout is in milliseconds, so 10 seconds.
			request.Timeout = 10000;

			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (Stream stream = response.GetResponseStream())
			using (TextReader reader = new StreamReader(stream, Encoding.UTF8))
				return (response.StatusCode == HttpStatusCode.NoContent) ? null : reader.ReadToEnd();
		}

		/// ------------------------------------------------------------------------------------
		public static int CompareVersions(string va, string vb)
		{
			// Every dot-separated part must parse as an int, otherwise int.Parse throws.
			int[] seqa = va.Split('.').Select(s => int.Parse(s)).ToArray();
			int[] seqb = vb.Split('.').Select(s => int.Parse(s)).ToArray();

			// Missing trailing parts count as zero, so "1.2" equals "1.2.0", and parts compare
			// numerically, so "1.10" is greater than "1.9". The first nonzero part comparison is
			// returned, negative when va is the older version.
			for (int i = 0; i < Math.Max(seqa.Length, seqb.Length); i++)
			{
				int a = (i < seqa.Length ? seqa[i] : 0);
				int b = (i < seqb.Length ? seqb[i] : 0);
				int result = a.CompareTo(b);
				if (result != 0)
					return result;
			}
			return 0;
		}
	}
}
