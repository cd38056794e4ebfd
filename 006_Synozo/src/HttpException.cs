using System;
using System.IO;
using System.Net;
using System.Text;

namespace Synozo
{
	/// <summary>
	/// Represent a failed HTTP connection.
	/// </summary>
	public class HttpException : ApplicationException
	{
		/// <summary>
		/// HTTP status code sent from server, or
		/// HttpStatusCode.RequestTimeout if the connection
		/// couldn't get one (timeout, connection refused).
		/// </summary>
		public readonly HttpStatusCode Code = HttpStatusCode.Continue;

		/// <summary>
		/// Request the server is being sent.
		/// </summary>
		public readonly HttpWebRequest Request;

		/// <summary>
		/// Failed response, if any was received.
		/// </summary>
		public readonly HttpWebResponse Response;

		/// <summary>
		/// Response body text, if readable from server.
		/// </summary>
		public readonly string Body;

		/// <summary>
		/// Create an HttpException describing the given failure and having the
		/// given originalException, which was likely a WebException.
		/// </summary>
		/// <param name="e">
		/// Exception of type WebException created when my attempt to connect
		/// HttpWebRequest failed. This is used to create my nested
		/// InnerException.
		/// </param>
		/// <param name="request">
		/// HttpWebRequest on which I made the failed call.
		/// </param>
		public static HttpException Create(WebException e, HttpWebRequest request)
		{
			HttpWebResponse sourceResponse = null;
			string body = null;
			StringBuilder msg = new StringBuilder();

			// A null Response means no HTTP reply arrived (timeout, connection refused), so the
			// message stays empty and Response and Body stay null.
			if (e.Response != null)	// if there is an HTTP response
			{
				sourceResponse = (HttpWebResponse)e.Response;
				msg.AppendFormat("{0}: {1}\n",
					(int)sourceResponse.StatusCode,
					sourceResponse.StatusCode);
				// One "name=value" line per response header, after the status line.
				foreach (string header in sourceResponse.Headers)
					msg.AppendFormat("{0}={1}\n", header, sourceResponse.Headers.Get(header));
				// The body is read here, so a server error page is kept on the exception even
				// after the response is closed.
				body = GetResponseBody(sourceResponse);
				msg.AppendFormat("Server gives further information in body:\n{0}\n", body);
			}
			return new HttpException(msg.ToString(), e, request, sourceResponse, body);
		}

		/// <summary>
		/// Construct an HttpException with the given arguments. In most cases
		/// you'll want to call Create() instead.
		/// </summary>
		private HttpException(string message, Exception inner,
			HttpWebRequest request, HttpWebResponse response, string body)
			: base(message, inner)
		{
			Request = request;
			Response = response;
			Body = body;

			try {
				// When no response was received, reading StatusCode throws, and the catch records
				// RequestTimeout instead.
				Code = response.StatusCode;
			} catch {
				Code = HttpStatusCode.RequestTimeout;
			}
		}

		private static string GetResponseBody(HttpWebResponse response)
		{
			Encoding respEnc;
			try {
				// An empty or unknown CharacterSet makes GetEncoding throw ArgumentException;
				// UTF-8 is used in that case.
				respEnc = Encoding.GetEncoding(response.CharacterSet);
			} catch(ArgumentException) {
				// Response Character set info is unavailable; use UTF-8
				respEnc = Encoding.GetEncoding("utf-8");
			}
			try {
				if(response.StatusCode == HttpStatusCode.NoContent) {
					// a reply of 204 means no content. Don't try to read content;
					// Mono actually gives back an empty stream until times out
					// this is wo/s that.
					return "";
				}
				using(Stream stream = response.GetResponseStream())
				using (TextReader reader = new StreamReader(stream, respEnc))
				{
					// Any failure while reading gives an empty body, so building the exception
					// never throws on its own.
					return reader.ReadToEnd();
				}
			} catch(Exception) {
				// The server did not provide a readable response body
				// This is usually OK (e.g. for DELETE)
				return "";
			}
		}
	}
}
