/*
 * Converts between HTML text and the Windows clipboard "HTML Format". FormatAsHtml builds UTF-8
 * bytes headed by byte offsets. GetConvertedHtmlStringFromClipboard reads the clipboard's HTML
 * back as a string, and ExtractHtmlContentFromClipboardFormattedHtml cuts out the part between the
 * fragment comments. On .NET the raw bytes are read from the COM data object through global
 * memory. Elsewhere they come from the Windows Forms data object, either as a stream or as a
 * string.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using IO = System.IO;
using IDataObject = System.Windows.Forms.IDataObject;
using Utilities;

namespace quavitra
{
	static class HtmlAdaptorUtils
	{
		// same as Word etc
		private const string StartFragment = "<!--StartFragment-->";
		/// <summary>
		/// These marker comments bracket the fragment both when writing in FormatAsHtml and when
		/// reading in ExtractHtmlContentFromClipboardFormattedHtml.
		/// </summary>
		private const string EndFragment = "<!--EndFragment-->";


		/// <summary>
		/// Returns null for null or empty input or when either marker is absent. Otherwise it
		/// returns the text strictly between the first StartFragment and the first EndFragment.
		/// </summary>
		public static string ExtractHtmlContentFromClipboardFormattedHtml(string html, bool prependZeroWidthSpace)
		{
			if (string.IsNullOrEmpty(html))
			{
				return null;
			}

			int fragmentStart = html.IndexOf(StartFragment);
			int fragmentend = html.IndexOf(EndFragment);

			if (fragmentStart == -1 || fragmentend == -1)
			{
				return null;
			}

			fragmentStart += StartFragment.Length;

			// The length is the EndFragment index minus the position just after StartFragment. In
			// "<!--StartFragment-->ab<!--EndFragment-->", the start becomes 20, the end is 22, and
			// the result is "ab".
			html = html.Substring(fragmentStart, fragmentend - fragmentStart);

			if (prependZeroWidthSpace)
			{
				// When requested, U+FEFF is put before the fragment.
				html = "\uFEFF" + html;
			}
			return html;
		}

		public static byte[] FormatAsHtml(string html)
		{
			const string EndClipboardHtmlContent = EndFragment + "\r\n</body>\r\n</html>\r\n";

			var encoding = Encoding.UTF8;

			string startClipboardHtmlContent = "<html>\r\n<head>\r\n" +
									"<meta http-equiv=\"Content-Type\"" +
									" content=\"text/html; charset=" + encoding.WebName + "\">\r\n" +
									"<title>HTML clipboard</title>\r\n</head>\r\n<body>\r\n" +
									StartFragment;

			// This header with zeroed offsets is built only to measure its byte length. The
			// six-digit {0:000000} format makes the real header below the same length, as long as
			// each offset fits in six digits.
			string header = string.Format(
				"Version:0.9\r\nStartHTML:{0:000000}\r\nEndHTML:{1:000000}\r\n" +
				"StartFragment:{2:000000}\r\nEndFragment:{3:000000}\r\n", 0, 0, 0, 0);

			// The offsets in the format are byte counts, so sizes come from UTF-8 GetByteCount
			// rather than string length; "é" counts as 2.
			int headerLength = encoding.GetByteCount(header);

			int startClipboardHtmlContentLength = encoding.GetByteCount(startClipboardHtmlContent);
			int endClipboardHtmlContentLength = encoding.GetByteCount(EndClipboardHtmlContent);

			int htmlLength = encoding.GetByteCount(html);


			// StartHTML is the header length, and StartFragment adds the opening markup.
			// EndFragment then adds the html bytes, and EndHTML adds the closing markup.
			string finalClipboardString = string.Format(
				"Version:0.9\r\nStartHTML:{0:000000}\r\nEndHTML:{1:000000}\r\n" +
				"StartFragment:{2:000000}\r\nEndFragment:{3:000000}\r\n",
				headerLength,
				headerLength + startClipboardHtmlContentLength + htmlLength + endClipboardHtmlContentLength,
				headerLength + startClipboardHtmlContentLength,
				headerLength + startClipboardHtmlContentLength + htmlLength);



			finalClipboardString += startClipboardHtmlContent +
									html +
									EndClipboardHtmlContent;



			return encoding.GetBytes(finalClipboardString);
		}


		/// <summary>
		/// Returns null when the clipboard has no data object, no HTML format, or the native read
		/// yields nothing.
		/// </summary>
		public static string GetConvertedHtmlStringFromClipboard()
		{
			IDataObject data = Clipboard.GetDataObject();

			if (data == null)
			{
				return null;
			}

			if (!data.GetDataPresent(DataFormats.Html))
			{
				return null;
			}

			if (Platform.IsDotNet)
			{
				var bytes = HtmlFromIDataObject.GetHtml(data);
				if (bytes == null)
				{
					return null;
				}

				return Encoding.UTF8.GetString(bytes);
			}
			else
			{
				// The false argument asks for the data without format conversion.
				object html = data.GetData(System.Windows.Forms.DataFormats.Html, false);
				// Data this program put on the clipboard comes back as the stream it was set as.
				var stream = html as IO.Stream;
				if (stream != null)
				{
					var buffer = new IO.MemoryStream();
					// The stream is rewound before copying so the whole content is read.
					stream.Position = 0;
					stream.CopyTo(buffer);
					return Encoding.UTF8.GetString(buffer.ToArray());
				}
				var rtn = (string)html;
				// Each char is cut to its low byte, so a string that holds UTF-8 bytes one per
				// char is decoded properly. For example, the chars 0xC3 and 0xA9 become "é".
				return Encoding.UTF8.GetString(rtn.ToCharArray().Select(x => (byte)x).ToArray());
			}
		}

		/// <summary>
		/// Reads the HTML clipboard format straight from the COM data object as an HGLOBAL block of
		/// bytes.
		/// </summary>
		static class HtmlFromIDataObject
		{
			[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			private static extern IntPtr GlobalLock(HandleRef handle);

			[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			private static extern bool GlobalUnlock(HandleRef handle);

			[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			private static extern int GlobalSize(HandleRef handle);

			[DllImport("ole32.dll")]
			private static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

			internal static byte[] GetHtml(IDataObject data)
			{
				var comData = data as System.Runtime.InteropServices.ComTypes.IDataObject;

				FORMATETC formatetc = new FORMATETC
				{
					cfFormat = (short)DataFormats.GetFormat(DataFormats.Html).Id,
					dwAspect = DVASPECT.DVASPECT_CONTENT,
					lindex = -1,
					tymed = TYMED.TYMED_HGLOBAL
				};

				try
				{
					// A non-zero result means the format is not offered as HGLOBAL content, so
					// null is returned.
					if (comData.QueryGetData(ref formatetc) != 0)
					{
						return null;
					}
				}
				catch (Exception)
				{
					// A couple of user report exception on QueryGetData, most likely when their clipboard is empty
					// http://support.microsoft.com/kb/949540
					return null;
				}

				STGMEDIUM stgmedium;
				try
				{
					comData.GetData(ref formatetc, out stgmedium);
				}
				catch (Exception)
				{
					// A couple of user report exception on GetData, most likely when their clipboard is empty
					// http://support.microsoft.com/kb/949540
					return null;
				}

				// A zero handle means there is no memory to read.
				if (stgmedium.unionmember == IntPtr.Zero)
				{
					return null;
				}

				HandleRef href = new HandleRef(null, stgmedium.unionmember);
				byte[] bytes = null;
				try
				{
					// The whole global block is copied, its size taken from GlobalSize.
					IntPtr src = GlobalLock(href);
					int nBytes = GlobalSize(href);
					bytes = new byte[nBytes];
					Marshal.Copy(src, bytes, 0, nBytes);
				}
				catch (Exception)
				{
				}
				finally
				{
					// Unlocking and releasing the medium run on every path after GetData
					// succeeded, so the storage medium is freed even when the copy fails.
					GlobalUnlock(href);
					ReleaseStgMedium(ref stgmedium);
				}

				return bytes;
			}
		}
	}
}
