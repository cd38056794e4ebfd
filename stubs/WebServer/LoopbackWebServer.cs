// Stand-in for the web servers the program talks to, which can't be had here. It listens on
// 127.0.0.1 only (plain HTTP/1.1, one request a connection) and serves one folder:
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
		private readonly TcpListener listener;
		private readonly object caseLock = new object();

		/// <summary>Serves the folder on the port; port 0 takes a free one.</summary>
		public LoopbackWebServer(string folder, int port)
		{
			this.folder = Path.GetFullPath(folder);
			Directory.CreateDirectory(this.folder);
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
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
			listener.Stop();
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

		/// <summary>Answers one request a connection (HTTP/1.1 with "Connection: close").</summary>
		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return; // stopped
				}
				using (client)
				{
					try
					{
						Handle(client.GetStream());
					}
					catch (Exception e)
					{
						Console.Error.WriteLine(e);
					}
				}
			}
		}

		private void Handle(NetworkStream stream)
		{
			// The request line and headers, up to the empty line.
			List<byte> head = new List<byte>();
			while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
			{
				int b = stream.ReadByte();
				if (b < 0)
					return;
				head.Add((byte)b);
			}
			string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
			string[] request = lines[0].Split(' ');
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string line in lines.Skip(1).Where(l => l.Contains(":")))
				headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
			string value;
			if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
			byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
			for (int read = 0; read < body.Length; )
			{
				int n = stream.Read(body, read, body.Length - read);
				if (n <= 0)
					return;
				read += n;
			}

			if (request[0] == "POST")
			{
				headers.TryGetValue("Content-Type", out value);
				Answer(stream, "200 OK", "text/xml", Encoding.UTF8.GetBytes(Command(value, body)));
				return;
			}
			string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(request[1].Split('?')[0]).TrimStart('/')));
			if (!path.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(path))
				Answer(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("Not found"));
			else
				Answer(stream, "200 OK", path.EndsWith(".xml") ? "text/xml" : "application/octet-stream", File.ReadAllBytes(path));
		}

		private static void Answer(NetworkStream stream, string status, string contentType, byte[] content)
		{
			Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType +
				"\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n"));
			Write(stream, content);
		}

		private static void Write(NetworkStream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>Carries out a command of the problem-report API and returns the XML answer.</summary>
		private string Command(string contentType, byte[] body)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
			Match boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)");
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
