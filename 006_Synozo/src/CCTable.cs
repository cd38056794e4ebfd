/*
 * Loads a CC table from a file into a native cc32.dll handle and runs byte buffers through it,
 * returning output in which a bare LF becomes CRLF. The constructor loads the table at once. If
 * loading fails, the handle is set to zero, a warning is shown, and Run returns the input
 * unchanged. RunInternal retries with a larger output buffer, up to five times, while the error
 * callback reports the buffer as too small. Run reloads the table and tries once more if
 * processing throws. Dispose or the finalizer frees the handle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// Wrapper for CC table support
	/// </summary>
	public class CCTable
	{
		/// <summary>
		/// Native table handle. Zero means no table is loaded, and RunInternal then passes the
		/// input through unchanged.
		/// </summary>
		private int h = 0;

		/// <summary>
		/// Set by LocalCCErrorCallback during processing and reset before each attempt, so an error
		/// from an earlier attempt is not read.
		/// </summary>
		private int ccMsgIndex;
		private int ccParam;

		private string path;
		public CCTable(string path)
		{
			this.path = path;
			ReadTable();
		}

		private void ReadTable()
		{
			UnloadTable();
			string data = File.ReadAllText(path);
			int err = LoadConverter(data);
			if (err != 0)
			{
				h = 0;
				MessageBox.Show(String.Format(Localizer.Str("Error loading CC table ({0}) - table will be ignored."), path),
					Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void UnloadTable()
		{
			if (h != 0)
			{
				try
				{
					CCUnloadTable(h);
				}
				finally
				{
					h = 0;
				}
			}
		}

		private int LoadConverter(string data)
		{
			try
			{
				return CCLoadTableFromBuffer(data, ref h);
			}
			catch(BadImageFormatException)
			{
				// In a 64-bit process this exception is rethrown rather than reported as a load
				// error.
				if (IntPtr.Size == 8) throw;
				return -1;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		[DllImport("cc32.dll")]
		protected static extern int CCLoadTableFromBuffer(string lpszBuffer, ref int hpLoadHandle);
		[DllImport("cc32.dll")]
		protected static extern int CCReinitializeTable(int hReHandle);
		[DllImport("cc32.dll")]
		protected static extern int CCUnloadTable(int hUnlHandle);
		[DllImport("cc32.dll")]
		protected static extern int CCProcessBuffer(int hProHandle, byte[] lpInputBuffer,
		    int nInBufLen, byte[] lpOutputBuffer, ref int npOutBufLen);
		[DllImport("cc32.dll")]
		protected static extern int CCSetErrorCallBack(int h, CCErrorCallback ccErrorCallback);
		public delegate int CCErrorCallback(int nMsgIndex, int wParam, int lParam, ref int lpUserData);

        ~CCTable()
		{
			UnloadTable();
		}

		int LocalCCErrorCallback(int nMsgIndex, int wParam, int lParam, ref int lpUserData)
		{
			ccMsgIndex = nMsgIndex;
            ccParam = lParam;

			return 1;
		}

		public byte[] Run(byte[] pszIn)
		{
			try
			{
				return RunInternal(pszIn);
			}
			catch (Exception)
			{
				// Reloading resets the handle. If the second attempt also throws, the exception
				// reaches the caller.
				ReadTable();
				return RunInternal(pszIn);
			}
		}

		private byte[] RunInternal(byte[] pszIn)
		{
			if (h == 0) return pszIn;

			// The delegate is held in a local and kept alive by GC.KeepAlive until processing
			// ends, so native code never calls a collected delegate.
			CCErrorCallback errCbk = LocalCCErrorCallback;
			CCSetErrorCallBack(h, errCbk);
			int nInBufLen = pszIn.GetUpperBound(0) + 1;
			int npOutBufLen = 0;
			byte[] lpOutputBuffer = null;
			for (int size = 1; size <= 5; ++size)
			{
				ccMsgIndex = 0;
				ccParam = 0;
				// For a 100-byte input, attempts 1 to 5 use buffers of 210, 310, 410, 510 and 610
				// bytes.
				npOutBufLen = (size + 1) * nInBufLen + 10;
				lpOutputBuffer = new byte[npOutBufLen + 1];
				CCReinitializeTable(h);
				CCProcessBuffer(h, pszIn, nInBufLen, lpOutputBuffer, ref npOutBufLen);
				if (ccMsgIndex == (int)CC_MINERROR.MIN_BUFFER_TOO_SMALL)
					continue;
				// Any other error detaches the callback and stops retrying, but the output is
				// still converted.
				if (ccMsgIndex != 0)
					CCSetErrorCallBack(h, null);
				break;
			}
			GC.KeepAlive(errCbk);
			if (ccMsgIndex == (int)CC_MINERROR.MIN_BUFFER_TOO_SMALL)
				throw new InvalidOperationException("CC table output exceeded the largest buffer size.");

			// Convert LF to CRLF
			List<byte> pszOutputWithCRLF = new List<byte>(npOutBufLen + 10000/*guess*/);
			bool lastWasCr = false;
			for (int i = 0; i < npOutBufLen; i++)
			{
				// Example: "a\nb\r\nc" becomes "a\r\nb\r\nc", because an LF that follows a CR is
				// kept as it is.
				if (lpOutputBuffer[i] == '\n' && !lastWasCr)
					pszOutputWithCRLF.Add((byte)'\r');
				pszOutputWithCRLF.Add(lpOutputBuffer[i]);
				lastWasCr = (lpOutputBuffer[i] == '\r');
			}
			return pszOutputWithCRLF.ToArray();
		}

		public void Dispose()
		{
			UnloadTable();
		}
	}
}
