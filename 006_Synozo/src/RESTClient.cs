/*
 * Wraps HTTP(S) calls to a REST server rooted at a base URI. Get and PostFormData, and the helpers
 * built on them, each send one request and return the body decoded as UTF-8, while the two
 * PostStreaming overloads upload a byte array or a file as a series of ranged POSTs and resume
 * from whatever offset the server reports. Every request carries preemptive Basic credentials and
 * this client's certificate callback, which is added to the process-wide ServicePointManager
 * callback only for the length of the call, under a static lock. A static sequence counter tags
 * the trace lines so each call can be matched to its return. The file also defines the exceptions
 * the client throws for connection failures, and a row model that fills one DataGridView row
 * comparing a source file with a destination file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Utilities;
using Utilities.Progress;

namespace Synozo
{
	public class RESTClient
	{
		private NetworkCredential authentication;
		private string baseUri;
		/// <summary>
		/// Certificate hash strings, in the form GetCertHashString returns, to accept. While the
		/// list is empty, the validation callback falls back to the normal chain checks.
		/// </summary>
		public List<string> SshCertificateHashes = new List<string>();
		/// <summary>
		/// Milliseconds, passed to HttpWebRequest.Timeout by Get and PostFormData only, so 100000
		/// means 100 seconds. The streaming uploads keep the library default.
		/// </summary>
		public int Timeout = 100000;
		/// <summary>
		/// Built once per instance, so the very same delegate object can be combined into the
		/// global callback and later removed from it.
		/// </summary>
		private readonly RemoteCertificateValidationCallback validation;
		/// <summary>
		/// Shared by all instances. It numbers each call in the trace log so that a "call" line can
		/// be paired with its "return" line.
		/// </summary>
		private static volatile int sequenceCounter;
		/// <summary>
		/// Static, so every client on every thread serializes its read-modify-write of the single
		/// process-wide ServerCertificateValidationCallback.
		/// </summary>
		private static readonly object callbackLock = new object();
		/// <summary>
		/// Kept as plain strings alongside the NetworkCredential so that Preauthenticate can build
		/// the Basic header without waiting for a challenge.
		/// </summary>
		private string username;
		private string password;

		/// <summary>
		/// Validates the address, builds the validation delegate and changes process-wide
		/// ServicePointManager defaults, so creating any client affects every HttpWebRequest in the
		/// process.
		/// </summary>
		public RESTClient(string baseUri)
		{
			VerifyUri(baseUri);
			this.baseUri = baseUri;
			SshCertificateHashes = new List<string>();
			validation = SetupCertificateValidation();

			// we need to increase the default number of simultaneous connections (2) so we can make
			// multiple REST requests simultaneously
			ServicePointManager.DefaultConnectionLimit = 25;

            // Overwrites any earlier process-wide setting, enabling TLS 1.0, 1.1 and 1.2 for
            // connections opened afterwards.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
		}

		/// <summary>
		/// VerifySafety is called only when SafeAddress rejects the address, so what happens to a
		/// rejected address depends entirely on VerifySafety.
		/// </summary>
		private static void VerifyUri(string uri)
		{
			if (!InternetDisabler.SafeAddress(uri))
				InternetDisabler.VerifySafety();
		}

		public string BaseUri
		{
			get { return baseUri; }
			set
			{
				// Runs the same check as the constructor, so changing the address later goes
				// through the InternetDisabler too.
				VerifyUri(value);
				baseUri = value;
			}
		}

		public void SetAuthentication(string username, string password)
		{
			// Calling this again replaces both the credential used for challenges and the strings
			// used for the preemptive header.
			authentication = new NetworkCredential(username, password);
			this.username = username;
			this.password = password;
		}

		public void AddHash(string certificateHash)
		{
			// Adding even one hash switches this client's validation from chain checking to hash
			// matching.
			SshCertificateHashes.Add(certificateHash);
		}

		/// <summary>
		/// Returns the UTF-8 body of a GET to baseUri + cgiCall, or null on 204 No Content. An HTTP
		/// error status becomes an HttpException, any other WebException becomes a
		/// CannotConnectException, and an IOException becomes a ConnectionLostException.
		/// </summary>
		public string Get(string cgiCall)
		{
			// character encoding happens before we call this
			lock (callbackLock)
				ServicePointManager.ServerCertificateValidationCallback =
					(RemoteCertificateValidationCallback)Delegate.Combine(
						ServicePointManager.ServerCertificateValidationCallback, validation);

			// This is plain concatenation, so either baseUri must end with a separator or cgiCall
			// must start with one. No escaping is done here.
			Uri requestUri = new Uri(baseUri + cgiCall);
			HttpWebRequest req = WebRequest.Create(requestUri) as HttpWebRequest;
			req.UserAgent = "Synozo/" + Application.ProductVersion;
			req.Credentials = authentication;
			req.Timeout = Timeout;
			Preauthenticate(req);

			string result = "";
			int seq = 0;
			var elapsed = Stopwatch.StartNew();
			try
			{
				// Each "password=value" pair is removed up to and including the next '&' or the
				// end of the string. For example, "x?user=a&password=b&n=1" is logged as
				// "x?user=a&n=1".
				string cgiLog = Regex.Replace(cgiCall, "password=.*?(&|$)", "");
				// Anything over 205 characters is logged as its first 100 characters, then " ...
				// ", then its last 100, so the logged text never exceeds 205 characters.
				if (cgiLog.Length > 205)
					cgiLog = cgiLog.Substring(0, 100) + " ... " + cgiLog.Substring(cgiLog.Length - 100);
				seq = sequenceCounter++;
				Trace.TraceInformation("REST Get call   [{0}]: length = {1}, value = {2}", seq,
					cgiCall.Length, cgiLog);
				using(HttpWebResponse response = (HttpWebResponse) req.GetResponse())
				using(Stream responseStream = response.GetResponseStream())
				using (TextReader taskStreamReader = new StreamReader(responseStream, Encoding.UTF8))
				{
					// This returns null rather than an empty string, so callers must check for it.
					// The finally block still runs and logs a length of 0.
					if (response.StatusCode == HttpStatusCode.NoContent)
						return null;
					result = taskStreamReader.ReadToEnd();
				}

				// Response and its stream are closed at this point because of ending the using block
				return result;
			}
			catch (WebException e)
			{
				if (e.Status == WebExceptionStatus.ProtocolError)
				{
					// ProtocolError means the server did answer, but with an error status. That
					// status is converted by HttpException.Create from the exception and the
					// request, then traced and thrown.
					var httpException = HttpException.Create(e, req);
					Trace.WriteLine(string.Format("REST ProtocolError = {0}", httpException.Message));
					throw httpException;
				}
				// The outer and inner messages are joined with no separator between them.
				string msg = e.Message;
				if (e.InnerException != null)
					msg += e.InnerException.Message;
				var response = e.Response as HttpWebResponse;
				if (response != null)
				{
					Trace.WriteLine(string.Format("HttpWebResponse Status Code : {0}",
						response.StatusCode));
					if (response.StatusDescription != null)
						Trace.WriteLine(string.Format("HttpWebResponse Status Description : {0}",
							response.StatusDescription));
				}
				else
				{
					Trace.WriteLine("e.Response is not an HttpWebResponse");
				}
				throw new CannotConnectException(msg);
			}
			catch (IOException e)
			{
				throw new ConnectionLostException(String.Format("IOException : {0}", e.Message));
			}
			finally
			{
				// This runs on every exit path, including the 204 early return, so each call
				// removes the one copy of the delegate it added and copies don't pile up in the
				// global callback.
				lock (callbackLock)
					ServicePointManager.ServerCertificateValidationCallback =
						(RemoteCertificateValidationCallback)
							Delegate.Remove(ServicePointManager.ServerCertificateValidationCallback,
								validation);
				// result is still an empty string after a failure or a 204, so those returns log a
				// length of 0.
				Trace.TraceInformation("REST Get return [{0}] ({1} ms): length = {2}, value = {3}",
					seq, elapsed.ElapsedMilliseconds, result.Length,
					result.Length > 205
						? result.Substring(0, 100) + " ... " + result.Substring(result.Length - 100)
						: result);
				req.Abort();
			}
		}

		/// <summary>
		/// Posts form-encoded data to the given call.
		/// </summary>
		/// <param name="cgiCall">The call.</param>
		/// <param name="postData">The post data.</param>
		public string PostFormData(string cgiCall, string postData)
		{
			// character encoding happens before we call this
			lock (callbackLock)
				ServicePointManager.ServerCertificateValidationCallback =
					(RemoteCertificateValidationCallback)Delegate.Combine(
						ServicePointManager.ServerCertificateValidationCallback, validation);
			Uri requestUri = new Uri(baseUri + cgiCall);
			HttpWebRequest req = WebRequest.Create(requestUri) as HttpWebRequest;
			req.UserAgent = "Synozo/" + Application.ProductVersion;
			req.Credentials = authentication;
			req.Timeout = Timeout;
			Preauthenticate(req);

			string result = "";
			int seq = 0;
			req.Method = "POST";

			// This skips the Expect: 100-continue handshake so the body goes out at once. It is
			// set on the ServicePoint, which means it applies to every request to that host.
			req.ServicePoint.Expect100Continue = false;
			req.ContentType = "application/x-www-form-urlencoded";
			var encoding = new UTF8Encoding();
			// ContentLength must be the UTF-8 byte count, not the character count. For example,
			// "é" is one character but two bytes.
			var bytes = encoding.GetBytes(postData);
			req.ContentLength = bytes.Length;
			var elapsed = Stopwatch.StartNew();
			try
			{
				using (Stream reqStream = req.GetRequestStream())
					reqStream.Write(bytes, 0, bytes.Length);
				// Both the URL and the body are cleared of password pairs before logging. Only the
				// body is truncated.
				string cgiLog = Regex.Replace(cgiCall, "password=.*?(&|$)", "");
				string postLog = Regex.Replace(postData, "password=.*?(&|$)", "");
				if (postLog.Length > 205)
					postLog = postLog.Substring(0, 100) + " ... " +
					          postLog.Substring(postLog.Length - 100);
				if (postLog.Length > 205)
					postLog = postLog.Substring(0, 100) + " ... " +
					          postLog.Substring(postLog.Length - 100);
				seq = sequenceCounter++;
				// The length is logged as URL characters + body characters, for example "40+12".
				Trace.TraceInformation("REST Post call   [{0}]: length = {1}+{2}, value = {3}", seq,
					cgiCall.Length, postData.Length, cgiLog + " ? " + postLog);
				using(HttpWebResponse response = (HttpWebResponse) req.GetResponse())
				using(Stream responseStream = response.GetResponseStream())
				using (TextReader taskStreamReader = new StreamReader(responseStream, Encoding.UTF8))
				{
					if (response.StatusCode == HttpStatusCode.NoContent)
						return null;
					result = taskStreamReader.ReadToEnd();
				}
				return result;
			}
			catch (WebException e)
			{
				if (e.Status == WebExceptionStatus.ProtocolError)
				{
					var httpException = HttpException.Create(e, req);
					Trace.WriteLine(httpException.Message);
					throw httpException;
				}
				string msg = e.Message;
				if (e.InnerException != null)
					msg += e.InnerException.Message;
				if (e.Response != null)
				{
					if (e.Response is HttpWebResponse)
					{
						Trace.WriteLine(string.Format("Status Code : {0}",
							((HttpWebResponse) e.Response).StatusCode));
						if (((HttpWebResponse) e.Response).StatusDescription != null)
							Trace.WriteLine(string.Format("Status Description : {0}",
								((HttpWebResponse) e.Response).StatusDescription));
					}
					else
						Trace.WriteLine("e.Response is not an HttpWebResponse");
				}
				throw new CannotConnectException(msg);
			}
			catch (IOException e)
			{
				throw new ConnectionLostException(String.Format("IOException : {0}", e.Message));
			}
			finally
			{
				lock (callbackLock)
					ServicePointManager.ServerCertificateValidationCallback =
						(RemoteCertificateValidationCallback)
							Delegate.Remove(ServicePointManager.ServerCertificateValidationCallback,
								validation);
				Trace.TraceInformation("REST Post return [{0}] ({1} ms): length = {2}, value = {3}",
					seq, elapsed.ElapsedMilliseconds, result.Length,
					result.Length > 205
						? result.Substring(0, 100) + " ... " + result.Substring(result.Length - 100)
						: result);
			}
		}

		/// <summary>
		/// Appends "?name=value&amp;…" built from the pairs. With no pairs this is the same as
		/// Get(cgiCall).
		/// </summary>
		public string Get(string cgiCall, params string[] queryvars)
		{
			return Get(cgiCall + EncodeQuery(true, queryvars));
		}

		/// <summary>
		/// Try using Get first. This way, the CGI call can be cached by proxy servers.
		/// If the get exceeds the maximum url length, revert to post form data
		/// </summary>
		/// <param name="cgiCall"></param>
		/// <param name="queryvars"></param>
		/// <returns></returns>
		public string GetOrPost(string cgiCall, params string[] queryvars)
		{
			// The query is built without a leading '?'. An empty result means no pairs were
			// passed.
			string query = EncodeQuery(false, queryvars);
			if (query == "")
				return Get(cgiCall);

			// The 1024-character limit applies after escaping. Above it, the same pairs are sent
			// as a form body to the same path, so the server must accept both GET and POST there.
			if (query.Length > 1024)
				return PostFormData(cgiCall, query);

			return Get(cgiCall + "?" + query);
		}

		public string Post(string cgiCall, params string[] queryvars)
		{
			// Always POSTs, even with no pairs, in which case the body is empty.
			string postData = EncodeQuery(false, queryvars);

			return PostFormData(cgiCall, postData);
		}

		/// <summary>
		/// Joins alternating name/value arguments into name=value pairs separated by '&amp;'. Only
		/// the values go through EscapeLongDataString; names are appended as given. For example,
		/// (true, "a", "1", "b", "2") gives "?a=1&amp;b=2".
		/// </summary>
		public string EncodeQuery(bool isQuery, params string[] queryvars)
		{
			if (queryvars.Length == 0)
				return "";
			if (queryvars.Length % 2 != 0)
				throw new ArgumentException("Query variables must come in (name, value) pairs.");

			StringBuilder postvars = new StringBuilder();

			for (int i = 0; i < queryvars.Length; i++)
			{
				// Even indices are names and odd indices are values: i=0 gets the optional '?',
				// later even indices get '&', and odd indices get '='.
				if (i == 0)
				{
					if (isQuery)
						postvars.Append('?');
					postvars.Append(queryvars[i]);
				}
				else if (i % 2 == 0)
					postvars.Append("&" + queryvars[i]);
				else
					postvars.Append("=" + StringUtils.EscapeLongDataString(queryvars[i]));
			}
			return postvars.ToString();
		}

		/// <summary>
		/// Uploads data as POSTs of at most 256 KB each, each carrying a "Content-Range: bytes
		/// start-end/total" header. After each POST, a Range header in the response may move the
		/// offset to where the server says it is. Transport failures pause for 2 s and try again
		/// with a 5 KB request, HTTP error statuses are rethrown, and cancelling raises
		/// ProgressCancelledException.
		/// </summary>
		public void PostStreaming(Byte[] data, string cgiCall, params string[] queryvars)
		{
			int dataOffset = 0;
			bool retry = false;

			// The query is encoded once, so every chunk goes to the same URI.
			cgiCall += EncodeQuery(true, queryvars);
			Uri requestUri = new Uri(baseUri + cgiCall);
			int seq = sequenceCounter++;
			var elapsed = Stopwatch.StartNew();
			string postLog = Regex.Replace(cgiCall, "password=.*?(&|$)", "");
			if (postLog.Length > 205)
				postLog = postLog.Substring(0, 100) + "..." +
				          postLog.Substring(postLog.Length - 100);
			Trace.TraceInformation(
				"REST PostStreaming call     [{0}]: length = {1}, value = {2}", seq,
				cgiCall.Length, postLog);
			// For this overload the progress range is counted in bytes. The file overload counts
			// in kilobytes.
			Progress.Mgr.Begin(0, data.Length);
			while (true)
			{
				HttpWebRequest req = WebRequest.Create(requestUri) as HttpWebRequest;
				req.Credentials = authentication;
				req.UserAgent = "Synozo/" + Application.ProductVersion;

				req.Method = "POST";
				req.ContentType = "application/octet-stream";
				Preauthenticate(req);

				// Right after a failure the next request carries at most 5 KB, then sizes return
				// to 256 KB. For example, 600 KB of data is sent as 0-262143, 262144-524287 and
				// 524288-614399.
				int bytesToWrite = retry ? 5 * 1024 : 256 * 1024;
				int length = Math.Min(bytesToWrite, data.Length - dataOffset);
				retry = false;
				int newOffset = dataOffset + length;      // where this chunk ends
				req.ContentLength = length;
				// The end offset is inclusive, hence newOffset - 1. With empty data, one request
				// is sent with an empty body and the range "0--1/0", after which the loop ends.
				req.Headers["Content-Range"] = String.Format(" bytes {0}-{1}/{2}", dataOffset, newOffset - 1, data.Length);
				if (dataOffset > 0)
					Trace.TraceInformation(
						"REST PostStreaming recall   [{0}] ({1} ms): offset = {2}, length = {3}",
						seq, elapsed.ElapsedMilliseconds, dataOffset, data.Length);

				try
				{
					// The callback is added for each attempt and removed in the finally block, so
					// exactly one copy from this call is present while a request is in flight.
					lock (callbackLock)
						ServicePointManager.ServerCertificateValidationCallback =
							(RemoteCertificateValidationCallback)
								Delegate.Combine(
									ServicePointManager.ServerCertificateValidationCallback,
									validation);
					using (Stream reqStream = req.GetRequestStream())
					{
						// The chunk is written in 5 KB pieces so that progress updates and the
						// cancel check happen between writes.
						while (dataOffset < newOffset)
						{
							Progress.Mgr.Value = dataOffset;
							Progress.Mgr.Text = String.Format(@"{0}/{1} K", dataOffset/1024,
								data.Length/1024);
							int chunk = Math.Min(newOffset - dataOffset, 5 * 1024);
							reqStream.Write(data, dataOffset, chunk);
							dataOffset += chunk;
							if (Progress.Mgr.Cancelled)
								throw new ProgressCancelledException();
						}
					}
					using(WebResponse response = req.GetResponse())
					{
						// The text before the first '-' of the Range header is parsed as an
						// integer and replaces dataOffset when it differs. For example, "262144-…"
						// makes the next request start at 262144.
						if (!string.IsNullOrEmpty(response.Headers["Range"]))
						{
							int serverOffset =
								int.Parse(response.Headers["Range"].Split(new[] {'-'})[0]);
							if (serverOffset != dataOffset)
							{
								dataOffset = serverOffset;
								Trace.TraceInformation(
									"REST PostStreaming progress [{0}] ({1} ms): offset = {2}",
									seq, elapsed.ElapsedMilliseconds, dataOffset);
							}
						}
					}

					// We have written a complete chunk; send another chunk or finish
					if (dataOffset >= data.Length)
					{
						// We're done sending chunks; finish and return
						Progress.Mgr.End();
						Trace.TraceInformation(
							"REST PostStreaming result   [{0}] ({1} ms): length = {2}", seq,
							elapsed.ElapsedMilliseconds, dataOffset);
						break;
					}
				}
				catch (WebException e)
				{
					// Cancellation is checked before anything else, so a failure that happens
					// while cancelling is not retried.
					if (Progress.Mgr.Cancelled)
						throw new ProgressCancelledException();

					// An HTTP error status ends the upload with the original exception. Only
					// transport-level failures are retried, with no limit on the number of
					// attempts.
					if (e.Status == WebExceptionStatus.ProtocolError)
							throw;

					Trace.TraceError("PostStreaming failed with {0}", e.ToString());
					Progress.Mgr.Text = Localizer.Str("Connection to server lost. Retrying...");
					// The next pass builds a new request from the current dataOffset and sends at
					// most 5 KB.
					retry = true;
					Thread.Sleep(2000);
				}
				catch (IOException e)
				{
					if (Progress.Mgr.Cancelled)
						throw new ProgressCancelledException();
					
					Trace.TraceError("PostStreaming failed with {0}", e.ToString());
					Progress.Mgr.Text = Localizer.Str("Connection to server lost. Retrying...");
					retry = true;
					Thread.Sleep(2000);
				}
				finally
				{
					lock (callbackLock)
						ServicePointManager.ServerCertificateValidationCallback =
							(RemoteCertificateValidationCallback)
								Delegate.Remove(ServicePointManager.ServerCertificateValidationCallback,
									validation);
				}
			} // while
		}

		/// <summary>
		/// Let the server know we want on the chain
		/// </summary>
		/// <param name="req"></param>
		private void Preauthenticate(HttpWebRequest req)
		{
			// Sends Basic credentials on every request up front instead of waiting for a 401.
			// Nothing is added until SetAuthentication has been called. The ASCII encoding turns
			// any non-ASCII character into '?'.
			if (username != null)
				req.Headers[HttpRequestHeader.Authorization] = "Basic " +
				                                               Convert.ToBase64String(
					                                               Encoding.ASCII.GetBytes(
						                                               username + ":" + password));
		}

		/// <summary>
		/// Uses the same ranged protocol as the byte-array overload but reads from a file, with
		/// long offsets and progress counted in kilobytes. Unlike that overload, HTTP error
		/// statuses are retried here too, after a 2 s pause and a "Server error" message.
		/// </summary>
		public void PostStreaming(FileStream data, string cgiCall, params string[] queryvars)
		{
			long dataOffset = 0;
			bool retry = false;

			cgiCall += EncodeQuery(true, queryvars);
			Uri requestUri = new Uri(baseUri + cgiCall);
			int seq = sequenceCounter++;
			var elapsed = Stopwatch.StartNew();
			string postLog = Regex.Replace(cgiCall, "password=.*?(&|$)", "");
			if (postLog.Length > 205)
				postLog = postLog.Substring(0, 100) + "..." +
				          postLog.Substring(postLog.Length - 100);
			Trace.TraceInformation(
				"REST PostStreaming call     [{0}]: length = {1}, value = {2}", seq,
				cgiCall.Length, postLog);
			// The progress maximum is the file length in whole kilobytes, cast to int.
			Progress.Mgr.Begin(0, (int) (data.Length / 1024));
			// A single 5 KB buffer is reused for every piece across all attempts.
			var buffer = new byte[5 * 1024];
			while (true)
			{
				HttpWebRequest req = WebRequest.Create(requestUri) as HttpWebRequest;
				req.Credentials = authentication;
				req.UserAgent = "Synozo/" + Application.ProductVersion;

				req.Method = "POST";
				req.ContentType = "application/octet-stream";
				Preauthenticate(req);

				int bytesToWrite = retry ? 5 * 1024 : 256 * 1024;
				// The smaller value is at most 256 KB, so the cast to int cannot truncate it.
				int length = (int) Math.Min(bytesToWrite, data.Length - dataOffset);
				retry = false;
				long newOffset = dataOffset + length;      // where this chunk ends
				req.ContentLength = length;
				req.Headers["Content-Range"] = String.Format(" bytes {0}-{1}/{2}", dataOffset, newOffset - 1, data.Length);
				if (dataOffset > 0)
					Trace.TraceInformation(
						"REST PostStreaming recall   [{0}] ({1} ms): offset = {2}, length = {3}",
						seq, elapsed.ElapsedMilliseconds, dataOffset, data.Length);

				try
				{
					lock (callbackLock)
						ServicePointManager.ServerCertificateValidationCallback =
							(RemoteCertificateValidationCallback)
								Delegate.Combine(
									ServicePointManager.ServerCertificateValidationCallback,
									validation);
					using (Stream reqStream = req.GetRequestStream())
					{
						while (dataOffset < newOffset)
						{
							Progress.Mgr.Value = (int) (dataOffset / 1024);
							Progress.Mgr.Text = string.Format(@"{0}/{1} K", dataOffset / 1024,
								data.Length / 1024);
							int chunk = (int)Math.Min(newOffset - dataOffset, 5 * 1024);
							// Seeking before every read keeps the file position equal to
							// dataOffset, including after a server Range jump or a retry.
							data.Seek(dataOffset, SeekOrigin.Begin);
							// Read may return fewer bytes than requested, and the offset advances
							// only by the number actually read.
							chunk = data.Read(buffer, 0, chunk);
							reqStream.Write(buffer, 0, chunk);
							dataOffset += chunk;
							if (Progress.Mgr.Cancelled)
								throw new ProgressCancelledException();
						}
					}
					using (WebResponse response = req.GetResponse())
					{
						if (!string.IsNullOrEmpty(response.Headers["Range"]))
						{
							int serverOffset =
								int.Parse(response.Headers["Range"].Split(new[] { '-' })[0]);
							if (serverOffset != dataOffset)
							{
								dataOffset = serverOffset;
								Trace.TraceInformation(
									"REST PostStreaming progress [{0}] ({1} ms): offset = {2}",
									seq, elapsed.ElapsedMilliseconds, dataOffset);
							}
						}
					}

					// We have written a complete chunk; send another chunk or finish
					if (dataOffset >= data.Length)
					{
						// We're done sending chunks; finish and return
						Progress.Mgr.End();
						Trace.TraceInformation(
							"REST PostStreaming result   [{0}] ({1} ms): length = {2}", seq,
							elapsed.ElapsedMilliseconds, dataOffset);
						break;
					}
				}
				catch (WebException e)
				{
					if (Progress.Mgr.Cancelled)
						throw new ProgressCancelledException();
					if (e.Status == WebExceptionStatus.ProtocolError)
					{
						Trace.TraceError("PostStreaming failed with {0}", e.ToString());
						Progress.Mgr.Text = Localizer.Str("Server error. Retrying...");
					}
					else
					{
						Trace.TraceError("PostStreaming failed with {0}", e.ToString());
						Progress.Mgr.Text =
							Localizer.Str("Connection to server lost. Retrying...");
					}
					retry = true;
					Thread.Sleep(2000);
				}
				catch (IOException e)
				{
					if (Progress.Mgr.Cancelled)
						throw new ProgressCancelledException();
					Trace.TraceError("PostStreaming failed with {0}", e.ToString());
					Progress.Mgr.Text = Localizer.Str("Connection to server lost. Retrying...");
					retry = true;
					Thread.Sleep(2000);
				}
				finally
				{
					lock (callbackLock)
						ServicePointManager.ServerCertificateValidationCallback =
							(RemoteCertificateValidationCallback)
								Delegate.Remove(ServicePointManager.ServerCertificateValidationCallback,
									validation);
				}
			} // while
		}

		private RemoteCertificateValidationCallback SetupCertificateValidation()
		{
			// With no stored hashes, a certificate is accepted only when there are no SSL policy
			// errors. With hashes, it is accepted exactly when its hash string is in the list,
			// whatever the policy errors. The list is read on each call, so hashes added later
			// take effect.
			return delegate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
				{
					if (SshCertificateHashes.Count < 1)
						return error == SslPolicyErrors.None;
					return SshCertificateHashes.Contains(cert.GetCertHashString());
				};
		}
	}

	/// <summary>
	/// Thrown by Get and PostFormData for WebExceptions without an HTTP error status. The message
	/// joins the outer and inner messages.
	/// </summary>
	public class CannotConnectException : ApplicationException
	{
		public CannotConnectException(string message) : base(message)
		{
		}

		public CannotConnectException()
		{
		}
	}

	/// <summary>
	/// Thrown by Get and PostFormData to wrap an IOException, with the message prefixed
	/// "IOException : ".
	/// </summary>
	public class ConnectionLostException : ApplicationException
	{
		public ConnectionLostException(string message) : base(message)
		{
		}

		public ConnectionLostException()
		{
		}
	}

	/// <summary>
	/// Holds one pair of source and destination files, their comparison result and whether the file
	/// is included, and renders them into a grid row.
	/// </summary>
	public class SourceAndDestFileInfo
	{
		#region Properties/variables etc
		public PtwFileInfo SourceFile = new PtwFileInfo();
		public PtwFileInfo DestFile = new PtwFileInfo();
		public PtwFileComparisonStates ComparisonResult = PtwFileComparisonStates.Undetermined;
		public bool IncludeThisFile;
		public string ToolTipInfo = "";
		#endregion
		#region method SetupDataGridResult
		/// <summary>
		/// Column 0 holds the include checkbox, column 1 the source and column 2 the destination.
		/// Styles are set only for the cells each case touches; for example, DestDoesNotExist
		/// leaves column 2's style as it was.
		/// </summary>
		public void SetupDataGridResult(DataGridView dgvFiles, int row,
			Font regularFont, Font boldFont, string rightClickForMore, string toolTipText)
		{
			dgvFiles[0, row].Value = IncludeThisFile;
			dgvFiles[0, row].ToolTipText = toolTipText;
			// Set up the source file:
			string sourceText = "";
			// The book id is shown only when BookNum is positive, and the date only when its year
			// isn't 1, the year of a default DateTime. A date with book 0 therefore shows as " - "
			// followed by the date.
			if (SourceFile.BookNum > 0)	
				sourceText = Canon.BookNumberToId(SourceFile.BookNum);
			if (SourceFile.ModificationDateTime.Year != 1)
				sourceText = sourceText + " - " + SourceFile.ModificationDateTime.ToString();
			dgvFiles[1, row].Value = sourceText;
			dgvFiles[1, row].ToolTipText = ToolTipInfo + rightClickForMore;
			// A null FileName means there is no destination, and the cell gets a single space. A
			// destination whose Text is empty gets an empty string instead.
			if (DestFile.FileName != null)
			{
				string destText = "";
				// Set up the dest file:
				if (!String.IsNullOrEmpty(DestFile.Text))
				{
					destText = Canon.BookNumberToId(SourceFile.BookNum);

					if (DestFile.ModificationDateTime.Year != 1)
						destText = destText + " - " + DestFile.ModificationDateTime.ToString();
				}
				dgvFiles[2, row].Value = destText;
				dgvFiles[2, row].ToolTipText = ToolTipInfo + rightClickForMore;
			}
			else
			{
				dgvFiles[2, row].Value = " ";
			}

			// Identical content and identical versions are both greyed out, and whichever side is
			// newer or higher is shown in bold.
			switch (ComparisonResult)
			{
				case PtwFileComparisonStates.FilesAreSame:
					dgvFiles[1, row].Style.ForeColor = SystemColors.GrayText;
					dgvFiles[2, row].Style.ForeColor = SystemColors.GrayText;
					break;
				case PtwFileComparisonStates.SourceIsNewer:
					dgvFiles[1, row].Style.Font = boldFont;
					dgvFiles[2, row].Style.Font = regularFont;
					break;
				case PtwFileComparisonStates.SourceIsOlder:
					dgvFiles[1, row].Style.Font = regularFont;
					dgvFiles[2, row].Style.Font = boldFont;
					break;
				case PtwFileComparisonStates.DestDoesNotExist:
					dgvFiles[1, row].Style.Font = boldFont;
					break;
				case PtwFileComparisonStates.FilesAreSameVersion:
					dgvFiles[1, row].Style.ForeColor = SystemColors.GrayText;
					dgvFiles[2, row].Style.ForeColor = SystemColors.GrayText;
					break;
				case PtwFileComparisonStates.SourceIsHigherVersion:
					dgvFiles[1, row].Style.Font = boldFont;
					dgvFiles[2, row].Style.Font = regularFont;
					break;
				// When the destination is the higher version, only the source is greyed and the
				// destination is bold.
				case PtwFileComparisonStates.DestIsHigherVersion:
					dgvFiles[1, row].Style.ForeColor = SystemColors.GrayText;
					dgvFiles[2, row].Style.Font = boldFont;
					break;
				case PtwFileComparisonStates.Undetermined:
					dgvFiles[1, row].Style.Font = regularFont;
					dgvFiles[2, row].Style.Font = regularFont;
					break;
			}
		}
		#endregion

		///<summary>
		/// Return a string representation of this SourceAndDestFileInfo object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The two file descriptions are joined with "|||" as the separator.
			return this.SourceFile.ToString() + "|||" + this.DestFile.ToString();
		}
	}
}
