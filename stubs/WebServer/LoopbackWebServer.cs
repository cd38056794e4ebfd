// Stand-in for the web servers the program talks to, which can't be had here. It listens on
// 127.0.0.1 only and serves one folder:
// - the update server: GET answers with the folder's files (the update list, the update files);
// - the problem-report server: a POST to its API page (multipart form, as FogBugzApi.XCmd sends it)
//   with the command "new" stores the case, its fields in case.xml and its attached files beside,
//   in cases/<case number> of the folder, and answers <response><case ixBug="N">, with each column
//   the command asks for ("cols") filled from the case's fields.
// Run it by hand: mono WebServer.exe <folder> [port]  (port 8765 when none is given)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace WebServer
{
	public sealed class LoopbackWebServer : IDisposable
	{
		private readonly string folder;
		private readonly HttpListener listener = new HttpListener();
		private readonly object caseLock = new object();

		/// <summary>Serves the folder on the port; port 0 takes a free one.</summary>
		public LoopbackWebServer(string folder, int port)
		{
			this.folder = Path.GetFullPath(folder);
			Directory.CreateDirectory(this.folder);
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Address = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Address);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>The server's address, e.g. http://127.0.0.1:8765/</summary>
		public string Address { get; private set; }

		/// <summary>The folder of the stored cases, one numbered folder each.</summary>
		public string CasesFolder
		{
			get { return Path.Combine(folder, "cases"); }
		}

		public void Dispose()
		{
			listener.Close();
		}

		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("Usage: WebServer.exe <folder> [port]");
				return;
			}
			LoopbackWebServer server = new LoopbackWebServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8765);
			Console.WriteLine("Serving {0} on {1}", server.folder, server.Address);
			Thread.Sleep(Timeout.Infinite);
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // closed
				}
				try
				{
					if (context.Request.HttpMethod == "POST")
						Answer(context.Response, "text/xml", Encoding.UTF8.GetBytes(Command(context.Request)));
					else
						SendFile(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private void SendFile(HttpListenerContext context)
		{
			string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
			if (!path.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(path))
			{
				context.Response.StatusCode = 404;
				return;
			}
			Answer(context.Response, path.EndsWith(".xml") ? "text/xml" : "application/octet-stream", File.ReadAllBytes(path));
		}

		private static void Answer(HttpListenerResponse response, string contentType, byte[] content)
		{
			response.ContentType = contentType;
			response.ContentLength64 = content.Length;
			response.OutputStream.Write(content, 0, content.Length);
		}

		/// <summary>Carries out a command of the problem-report API and returns the XML answer.</summary>
		private string Command(HttpListenerRequest request)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
			byte[] body;
			using (MemoryStream buffer = new MemoryStream())
			{
				request.InputStream.CopyTo(buffer);
				body = buffer.ToArray();
			}
			Match boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
			if (!boundary.Success)
				return "<response><error code=\"1\">Not a multipart form</error></response>";
			ReadParts(body, boundary.Groups[1].Value, fields, files);

			string cmd;
			if (!fields.TryGetValue("cmd", out cmd) || cmd != "new")
				return "<response><error code=\"2\">Unknown command " + Escape(cmd) + "</error></response>";

			int caseNumber = StoreCase(fields, files);
			StringBuilder answer = new StringBuilder();
			answer.AppendFormat("<response><case ixBug=\"{0}\">", caseNumber);
			string cols;
			if (fields.TryGetValue("cols", out cols))
			{
				foreach (string col in cols.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string value;
					fields.TryGetValue(col.Trim(), out value);
					answer.AppendFormat("<{0}>{1}</{0}>", col.Trim(), Escape(value));
				}
			}
			answer.Append("</case></response>");
			return answer.ToString();
		}

		private int StoreCase(Dictionary<string, string> fields, Dictionary<string, byte[]> files)
		{
			lock (caseLock)
			{
				Directory.CreateDirectory(CasesFolder);
				int caseNumber = Directory.GetDirectories(CasesFolder).Select(d => { int n; return int.TryParse(Path.GetFileName(d), out n) ? n : 0; })
					.DefaultIfEmpty(0).Max() + 1;
				string caseFolder = Path.Combine(CasesFolder, caseNumber.ToString());
				Directory.CreateDirectory(caseFolder);
				using (XmlWriter writer = XmlWriter.Create(Path.Combine(caseFolder, "case.xml"), new XmlWriterSettings { Indent = true }))
				{
					writer.WriteStartElement("case");
					writer.WriteAttributeString("ixBug", caseNumber.ToString());
					foreach (KeyValuePair<string, string> field in fields)
					{
						writer.WriteStartElement("field");
						writer.WriteAttributeString("name", field.Key);
						writer.WriteString(field.Value);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				foreach (KeyValuePair<string, byte[]> file in files)
					File.WriteAllBytes(Path.Combine(caseFolder, Path.GetFileName(file.Key)), file.Value);
				return caseNumber;
			}
		}

		/// <summary>
		/// Splits a multipart form into its fields (text) and files (by file name).
		/// </summary>
		private static void ReadParts(byte[] body, string boundary, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
		{
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			int start = IndexOf(body, delimiter, 0);
			while (start >= 0)
			{
				int partStart = start + delimiter.Length;
				if (partStart + 2 > body.Length || (body[partStart] == '-' && body[partStart + 1] == '-'))
					break; // the closing delimiter
				partStart += 2; // CRLF
				int next = IndexOf(body, delimiter, partStart);
				if (next < 0)
					break;
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
				string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
				int contentStart = headerEnd + 4;
				byte[] content = new byte[Math.Max(0, next - 2 - contentStart)];
				Array.Copy(body, contentStart, content, 0, content.Length);
				Match name = Regex.Match(headers, "name=\"([^\"]*)\"");
				Match fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
				if (fileName.Success)
					files[fileName.Groups[1].Value] = content;
				else if (name.Success)
					fields[name.Groups[1].Value] = Encoding.UTF8.GetString(content);
				start = next;
			}
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
					j++;
				if (j == pattern.Length)
					return i;
			}
			return -1;
		}

		private static string Escape(string text)
		{
			return System.Security.SecurityElement.Escape(text ?? "");
		}
	}
}
