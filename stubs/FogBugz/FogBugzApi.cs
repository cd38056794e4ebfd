// Stand-in for the client of the problem-report server's XML API, which can't be had here. It holds
// only what ProblemReporter calls: the API page's address (Url), the logon with an API token, a
// command sent as a multipart HTTP POST of its arguments and files (XCmd, answered with the
// server's XML), and the file part of a command (EncodeFile). stubs/WebServer answers it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

public class FogBugzApi
{
	/// <summary>The address of the server's API page, e.g. http://127.0.0.1:8765/api.asp.</summary>
	public static string Url;

	private string token;

	/// <summary>Logs on with an API token, which is then sent with each command.</summary>
	public void Login(string apiToken)
	{
		token = apiToken;
	}

	/// <summary>
	/// A file of a command: the form field it is sent under, its file name and its content.
	/// </summary>
	public static Dictionary<string, byte[]> EncodeFile(string fieldName, string fileName, byte[] data)
	{
		return new Dictionary<string, byte[]>
		{
			{ "name", Encoding.UTF8.GetBytes(fieldName) },
			{ "filename", Encoding.UTF8.GetBytes(fileName) },
			{ "data", data ?? new byte[0] }
		};
	}

	/// <summary>
	/// Sends the command with its arguments and files to Url and returns the server's answer. An
	/// answer holding response/error throws, with the error's text.
	/// </summary>
	public XmlDocument XCmd(string cmd, Dictionary<string, string> args, Dictionary<string, byte[]>[] files)
	{
		string boundary = "----" + Guid.NewGuid().ToString("N");
		MemoryStream body = new MemoryStream();
		WriteField(body, boundary, "cmd", cmd);
		if (token != null)
			WriteField(body, boundary, "token", token);
		foreach (KeyValuePair<string, string> arg in args)
			WriteField(body, boundary, arg.Key, arg.Value ?? "");
		foreach (Dictionary<string, byte[]> file in files ?? new Dictionary<string, byte[]>[0])
		{
			WriteText(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" +
				Encoding.UTF8.GetString(file["name"]) + "\"; filename=\"" + Encoding.UTF8.GetString(file["filename"]) +
				"\"\r\nContent-Type: application/octet-stream\r\n\r\n");
			body.Write(file["data"], 0, file["data"].Length);
			WriteText(body, "\r\n");
		}
		WriteText(body, "--" + boundary + "--\r\n");

		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
		request.Method = "POST";
		request.ContentType = "multipart/form-data; boundary=" + boundary;
		request.ContentLength = body.Length;
		using (Stream stream = request.GetRequestStream())
			body.WriteTo(stream);

		XmlDocument doc = new XmlDocument();
		using (WebResponse response = request.GetResponse())
		using (Stream stream = response.GetResponseStream())
			doc.Load(stream);
		XmlNode error = doc.SelectSingleNode("response/error");
		if (error != null)
			throw new InvalidOperationException("FogBugz: " + error.InnerText);
		return doc;
	}

	private static void WriteField(Stream body, string boundary, string name, string value)
	{
		WriteText(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n");
	}

	private static void WriteText(Stream body, string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		body.Write(bytes, 0, bytes.Length);
	}
}
