using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Diagnostics;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Utilities.Extensions;
using Utilities.Progress;

namespace Utilities 
{
	/// <summary>
	/// Static helpers that persist XmlSerializer-compatible objects to files, streams, strings and
	/// keyed application settings. Only what XmlSerializer writes and reads survives a round trip.
	/// </summary>
	public class Memento
	{
        /// <summary>
        /// The extension that is applied to files to indicate that they are back
        /// up files.
        /// </summary>
		public static readonly string BackupExtension = ".BAK";

		/// <summary>
		/// One empty prefix and namespace pair. Passing it to Serialize keeps the xmlns:xsi and
		/// xmlns:xsd attributes off the root element.
		/// </summary>
		static XmlSerializerNamespaces xsn;
		static Memento()
		{
			xsn = new XmlSerializerNamespaces();
			xsn.Add(string.Empty, string.Empty);
		}

		//  Under some circumstances the XMLSerializer constructor throws exceptions based on the current directory.
		//  This functions catches that and forces the correct current directory before it recreates the exception.
		[DebuggerStepThrough]
		public static XmlSerializer CreateXmlSerializer(Type type)
		{
			try
			{
				return new XmlSerializer(type);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				// CurrentDirectory is process-wide, so relative paths resolved anywhere afterwards
				// start from the Personal folder. A second failure on the next line is not caught.
				Environment.CurrentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				return new XmlSerializer(type);
			}
		}

		/// <summary>
		/// Loads an XML serializable object from an xml file.
		/// </summary>
		/// <typeparam name="T">The type of the xml serializable object to load.</typeparam>
		/// <param name="path">A path to an xml file that holds serialized version of the object.</param>
		/// <returns>An XmlSerializable object instance.</returns>
		/// <exception cref="CorruptXMLException">The memento couldn't be parsed into the object.</exception>
		/// <remarks>If the path doesn't refer to an existing file, null is returned.</remarks>
		public static T GetXml<T>(string path) where T:class
		{
			// A missing file gives null rather than an exception. GetXml(path, section) gives a
			// new instance instead.
			if (!File.Exists(path))
			{
				return null;
			}

			XmlSerializer ser = CreateXmlSerializer(typeof(T));
			using (StreamReader reader = new StreamReader(path))
			{
				T memento;
				try
				{
					using (XmlReader reader2 = XmlReader.Create(reader))
					{
						// A result that isn't a T becomes null through "as". It is reported below
						// as ArgumentException, not CorruptXMLException.
						memento = ser.Deserialize(reader2) as T;
					}
				}
				catch (XmlException ex)
				{
					throw new CorruptXMLException(string.Format("The XML in a file ({0}) is corrupted.", path), path, ex);
				}
				catch (InvalidOperationException ex)
				{
					// In .NET2, if the XML in the file is corrupted, it throws an InvalidOperationException,
					// not an XmlException.
					throw new CorruptXMLException(string.Format("The XML in a file ({0}) is corrupted.", path), path, ex);
				}
				catch (Exception)
				{
					// Other failures, such as IO errors, keep their type and stack trace. Only the
					// path is logged.
					Trace.TraceError(string.Format("The filename for this error is: {0}", path));
					throw;
				}
				if (memento == null)
				{
					throw new ArgumentException("Deserializer returned wrong type");
				}
				return memento;
			}
		}

		/// <summary>
		/// Loads an XML serializable object from an xml file.
		/// </summary>
		/// <typeparam name="T">The type of the xml serializable object to load.</typeparam>
		/// <param name="data">XML data.</param>
		/// <returns>An XmlSerializable object instance.</returns>
		public static T GetXml<T>(byte[] data) where T : class, new()
		{
			// Every failure, including null data and malformed XML, ends in a null result. Nothing
			// is thrown.
			try
			{
				using (MemoryStream stream = new MemoryStream(data))
				{
					return Deserialize<T>(stream);
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

        /// <summary>
        /// Loads an XML serializable object from a stream.
        /// </summary>
        /// <typeparam name="T">The type of the xml serializable object to load.</typeparam>
        /// <param name="stream">A stream containing an xml object.</param>
        /// <returns>An XmlSerializable object instance.</returns>
        /// <exception cref="CorruptXMLException">The memento couldn't be parsed into the object.</exception>
        public static T Deserialize<T>(Stream stream) where T : class
        {
            XmlSerializer ser = CreateXmlSerializer(typeof(T));
            // XmlReader.Create leaves the caller's stream open. Serializer errors propagate
            // unwrapped.
            using (XmlReader xmlReader = XmlReader.Create(stream))
            {
                return (T)ser.Deserialize(xmlReader);
            }
        }

        /// <summary>
        /// Creates a deep copy of an object.
        /// </summary>
        /// <typeparam name="T">The type of the object being copied.</typeparam>
        /// <param name="obj">The object being copied.</param>
        /// <returns>A deep copy of the object.</returns>
        public static T Clone<T>(T obj) where T : class, new()
        {
            // The copy holds only what XmlSerializer writes and reads. It is null when reading the
            // bytes back fails, because GetXml(byte[]) swallows errors.
            MemoryStream stream = new MemoryStream();
            SetXml<T>(obj, stream);
            stream.Flush();
            // ToArray returns every written byte regardless of the stream's current Position, so
            // no rewind is needed.
            return Memento.GetXml<T>(stream.ToArray());
        }

        /// <summary>
        /// Writes the given object instance to an XML file.
        /// </summary>
        /// <typeparam name="T">The type of the object being serialized.</typeparam>
        /// <param name="t">The object being serialized.</param>
        /// <param name="path">Where to serialize the object.</param>
        /// <remarks>If the method returns without an exception, then the file has been written.
        /// 
        /// This method will serialize the object and do an extra pass to verify that the serialized result is a valid XML document.
        /// It uses a temp file and will only overwrite the target upon succeess. 
        /// </remarks>
        /// <exception cref="FileWriteException">The file could not be saved for some unknown reason. Perhaps because it's being
        /// used by another application or you don't have permission to write to the directory.</exception>
        public static void SetXml<T>(T t, string path) where T : class, new()
        {
            XmlSerializer ser = CreateXmlSerializer(typeof(T));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = "\r\n";
            // The temp file sits beside the target: "a.xml" gives "a.xml." followed by a random
            // 8.3 name. That makes the final File.Move a rename on the same volume.
            string tempfile = path + "." + Path.GetRandomFileName();

            // Serialize the file to establish validity and completeness
            try
            {
                using (FlushingStream stream = new FlushingStream(tempfile))
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        ser.Serialize(writer, t, xsn);
                        writer.Flush();
                    }
                }
                // Reading the temp file to the end proves it is well-formed before anything
                // replaces the target. A truncated write fails here while the original is still
                // untouched.
                using (FileStream reader = new FileStream(tempfile, FileMode.Open))
                {
                    using (XmlReader reader2 = XmlReader.Create(reader))
                    {
                        while (reader2.Read()) { };
                    }
                }
            }
            catch (Exception ex)
            {
                // Windows seems to be leaving empty zero-byte files when the volume is full
                try
                {
                    if (File.Exists(tempfile))
                    {
                        File.Delete(tempfile);
                    }
                }
                catch (Exception)
                {
                }
                // IO and access errors are wrapped as FileWriteException naming the temp file.
                // Serialization errors keep their own type.
                if (ex is IOException || ex is UnauthorizedAccessException)
                {
                    throw new FileWriteException(tempfile, ex);
                }
                else
                {
                    throw;
                }
            }

            // Order matters: the old file becomes the backup before the temp takes its name. For
            // example "a.xml" becomes "a.xml.BAK", then the temp becomes "a.xml". If this step
            // fails, the original stays in place and the temp is deleted.
            try
            {
                if (File.Exists(path))
                {
                    // Delete any existing backup file in case the FileMove throws an exception
                    if (File.Exists(path + BackupExtension))
                    {
                        File.Delete(path + BackupExtension);
                    }
                    // File.Move refuses an existing destination, which is why the old backup has
                    // to go first.
                    File.Move(path, path + BackupExtension);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    File.Delete(tempfile);
                }
                catch (Exception)
                {
                }
                throw new FileWriteException(path + BackupExtension, ex);
            }

            try
            {
                File.Move(tempfile, path);
            }
            catch (Exception ex)
            {
                try
                {
                    if (File.Exists(path + BackupExtension))
                    {
                        // The backup is copied rather than moved, so it still exists after the
                        // target is restored.
                        File.Copy(path + BackupExtension, path, true);
                    }
                }
                catch (Exception)
                {
                }
                throw new FileWriteException(path + BackupExtension, ex);
            }
        }

        /// <summary>
        /// Writes one unindented line with no XML declaration. Omitting the declaration also keeps
        /// out the utf-16 encoding a StringBuilder-backed writer would declare.
        /// </summary>
        public static string ToXmlString<T>(T t) where T:class, new()
        {
            XmlSerializer ser = CreateXmlSerializer(typeof(T));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.OmitXmlDeclaration = true;
            settings.NewLineChars = "\r\n";
            StringBuilder sb = new StringBuilder();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                ser.Serialize(writer, t, xsn);
                writer.Flush();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Malformed XML throws from the serializer. A result that isn't a T throws
        /// ArgumentException, so null never comes back.
        /// </summary>
        public static T FromXmlString<T>(string data) where T : class
        {
            XmlSerializer ser = CreateXmlSerializer(typeof(T));
            using (StringReader stream = new StringReader(data))
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    T t = ser.Deserialize(reader) as T;
                    if (t == null)
                    {
                        throw new ArgumentException("Deserializer returned wrong type");
                    }
                    return t;
                }
            }
        }

        /// <summary>
        /// A missing file gives null.
        /// </summary>
        public static T GetGZipXml<T>(string path) where T : class
        {
            XmlSerializer ser = CreateXmlSerializer(typeof(T));

            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (System.IO.Compression.GZipStream zipStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress))
                    {
                        using (XmlReader reader = XmlReader.Create(zipStream))
                        {
                            T t = ser.Deserialize(reader) as T;
                            if (t == null)
                            {
                                throw new ArgumentException("Deserializer returned wrong type");
                            }
                            return t;
                        }
                    }
                }
            }
            catch (Exception e) when (e is InvalidDataException || e is IOException)
            {
                // GZipStream raises InvalidDataException (under Mono IOException) for data not in
                // gzip format. The file is then read as plain XML, so files written by
                // SetXml(t, path) load here too.
                return GetXml<T>(path);
            }
        }

        /// <summary>
        /// Follows the same temp-file and backup sequence as SetXml(t, path). Exceptions propagate
        /// with their own type rather than as FileWriteException.
        /// </summary>
        public static void SetGZipXml<T>(T t, string path) where T : class, new()
        {
            XmlSerializer ser = CreateXmlSerializer(typeof(T));
            string tempfile = path + "." + Path.GetRandomFileName();

            try
            {
                using (FileStream stream = new FileStream(tempfile, FileMode.Create))
                {
                    using (System.IO.Compression.GZipStream zipStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress))
                    {
                        // Disposing the gzip stream at the end of this block writes its final
                        // data, so the read-back below sees a complete file.
                        ser.Serialize(zipStream, t, xsn);
                        zipStream.Flush();
                    }
                }

                // Check if we can open it now
                GetGZipXml<T>(tempfile);
            }
            catch (Exception)
            {
                // Windows seems to be leaving empty zero-byte files when the volume is full
                if (File.Exists(tempfile))
                {
                    File.Delete(tempfile);
                }
                throw;
            }

            try
            {
                if (File.Exists(path))
                {
                    // Delete any existing backup file in case the FileMove throws an exception
                    if (File.Exists(path + BackupExtension))
                    {
                        File.Delete(path + BackupExtension);
                    }
                    File.Move(path, path + BackupExtension);
                }
            }
            catch (Exception)
            {
                File.Delete(tempfile);
                throw;
            }

            try
            {
                File.Move(tempfile, path);
            }
            catch (Exception)
            {
                if (File.Exists(path + BackupExtension))
                {
                    File.Copy(path + BackupExtension, path, true);
                }
                throw;
            }
        }

        /// <summary>
        /// Writes the given object instance to an XML file.
        /// </summary>
        /// <typeparam name="T">The type of the object being serialized.</typeparam>
        /// <param name="t">The object being serialized.</param>
        /// <param name="stream">The destination stream.</param>
        public static void SetXml<T>(T t, Stream stream) where T : class, new()
        {
           // The caller's stream stays open and is left positioned after the written XML. Rewind
           // it, or use ToArray, before reading it back.
           XmlSerializer ser = CreateXmlSerializer(typeof(T));
           XmlWriterSettings settings = new XmlWriterSettings();
           settings.Indent = true;
           settings.NewLineChars = "\r\n";

           using (XmlWriter writer = XmlWriter.Create(stream, settings))
           {
              ser.Serialize(writer, t, xsn);
              writer.Flush();
           }
        }

        /// <summary>
        /// Loads an XML serializable object from an xml file and section within the file.
        /// </summary>
        /// <typeparam name="T">The type of the xml serializable object to load.</typeparam>
        /// <param name="section">The section within the file.</param>
        /// <param name="path">A path to an XML file that holds serialized version of the object.</param>
        /// <returns>An XmlSerializable object instance.</returns>
        public static T GetXml<T>(string path, string section) where T : class, new()
        {
            // Expects a root Settings element whose child, named after the section, holds the
            // serialized object. For example, section "Grid" reads the first element under
            // /Settings/Grid. A missing file or section and any load or parse error give new T(),
            // so the result is never null.
            XmlSerializer ser = CreateXmlSerializer(typeof(T));

            if (!File.Exists(path))
            {
                return new T();
            }

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, DTDs and external entities are not fetched while loading.
                xmldoc.XmlResolver = null;
                xmldoc.Load(path);

                // The section name goes into the XPath as is, so it must be a plain element name.
                XPathNavigator xN = xmldoc.CreateNavigator().SelectSingleNode("/Settings/" + section);
                if (xN == null)
                {
                    return new T();
                }

                // Only the first child element is read; any others are ignored.
                XPathNavigator xN2 = xN.SelectSingleNode("*");
                if (xN2 == null)
                {
                    return new T();
                }

                XmlReader reader = xN2.ReadSubtree();
                T memento = ser.Deserialize(reader) as T;
                if (memento != null)
                {
                    return memento;
                }
            }
            catch
            {
            }
            return new T();
        }

        /// <summary>
        /// Writes the given object instance to an XML file.
        /// </summary>
        /// <typeparam name="T">The type of the object being serialized.</typeparam>
        /// <param name="t">The object being serialized.</param>
        /// <param name="section">The section within the file.</param>
        /// <param name="path">Where to serialize the object.</param>
        public static void SetXml<T>(T t, string path, string section) where T : class, new()
        {
           // Replaces only this section's content. Other sections already in the file are kept.
           XmlSerializer ser = CreateXmlSerializer(typeof(T));

           XmlDocument xmldoc = new XmlDocument();
           xmldoc.XmlResolver = null;
           try
           {
              if (File.Exists(path))
              {
                 xmldoc.Load(path);
              }
              else
              {
                 xmldoc.AppendChild(xmldoc.CreateElement("Settings"));
              }
           }
           catch
           {
              // After a load failure a new Settings root is used, so sections held by the
              // unreadable file are not carried into the save.
              xmldoc.AppendChild(xmldoc.CreateElement("Settings"));
           }

           XPathNavigator oN = xmldoc.CreateNavigator().SelectSingleNode("/Settings/" + section);
           if (oN == null)
           {
              // The new section is added under the document's first child, which has to be the
              // Settings root.
              xmldoc.FirstChild.CreateNavigator().AppendChildElement("", section, "", "");
              oN = xmldoc.CreateNavigator().SelectSingleNode("/Settings/" + section);
           }

           XPathNavigator oX;
           // Existing children are deleted one at a time until none remain, leaving the empty
           // section element in place.
           while ((oX=oN.SelectSingleNode("*"))!=null)
           {
              oX.DeleteSelf();
           }

           StringBuilder sb = new StringBuilder();
           XmlWriter writer = XmlWriter.Create(sb);
           ser.Serialize(writer, t, xsn);
           writer.Close();

           XPathDocument p = new XPathDocument(new StringReader(sb.ToString()));
           oN.AppendChild(p.CreateNavigator().SelectSingleNode("/*"));

           // The whole file is rewritten in place, with no temp file or backup, unlike SetXml(t,
           // path).
           xmldoc.Save(path);
        }

        /// <summary>
        /// Obtains a persisted data element, assuming it is xml serializable. Returns a new instance if it doesn't exist or couldn't be serialized.
        /// </summary>
        /// <typeparam name="T">The type object to serialize.</typeparam>
        /// <param name="control">The parent control.</param>
        /// <returns>The serialized object, or a new instance if it doesn't exist or couldn't be serialized.</returns>
        public static T Get<T>(System.Windows.Forms.Control control) where T:class, new()
        {
            // Uses the control's type and Name as the key, so controls of the same type with the
            // same Name share one entry.
            return Get<T>(control.GetType(), control.Name);
        }

        /// <summary>
        /// Obtains a persisted data element, assuming it is xml serializable. Returns a new instance if it doesn't exist or couldn't be serialized.
        /// </summary>
        /// <typeparam name="T">The type object to serialize.</typeparam>
        /// <param name="type">The type to persist under.</param>
        /// <returns>The serialized object, or a new instance if it doesn't exist or couldn't be serialized.</returns>
        public static T Get<T>(Type type) where T : class, new()
        {
           // The bare full name is a separate entry from any Get(type, key). Even an empty key
           // differs, since it gives "Name()".
           return Get<T>(type.FullName);
        }

        /// <summary>
        /// Obtains a persisted data element, assuming it is xml serializable. Returns a new instance if it doesn't exist or couldn't be serialized.
        /// </summary>
        /// <typeparam name="T">The type object to serialize.</typeparam>
        /// <param name="type">The type to persist under.</param>
        /// <param name="key">The key to persist under.</param>
        /// <returns>The serialized object, or a new instance if it doesn't exist or couldn't be serialized.</returns>
        public static T Get<T>(Type type, string key) where T : class, new()
        {
           // The key is the type's full name with the key in brackets. For example
           // "MyApp.MainForm" and "grid1" give "MyApp.MainForm(grid1)".
           return Get<T>(type.FullName + "(" + key + ")");
        }

        /// <summary>
        /// A missing key, a parse error or a result that isn't a T gives new T(), so the result is
        /// never null.
        /// </summary>
        private static T Get<T>(string key) where T:class, new()
        {
            EnsureMementoDataCreated();

            string xml;
            if (!Utilities.Properties.Settings.Default.MementoData.TryGetValue(key, out xml))
            {
                return new T();
            }
            try
            {
                XmlSerializer ser = CreateXmlSerializer(typeof(T));
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    T memento = ser.Deserialize(reader) as T;
                    if (memento != null)
                    {
                        return memento;
                    }
                    else
                    {
                        return new T();
                    }
                }
            }
            catch
            {
                return new T();
            }
        }
        /// <summary>
        /// Creates and saves the settings dictionary on first use, so Get and Set can rely on it
        /// existing.
        /// </summary>
        private static void EnsureMementoDataCreated()
        {
            if (Utilities.Properties.Settings.Default.MementoData == null)
            {
                ProgressUtils.InvokeOnUIThread(
                    delegate
                    {
                        // Checked again inside the delegate: another call may have created the
                        // dictionary since the outer check, and it must not be replaced.
                        if (Utilities.Properties.Settings.Default.MementoData == null)
                        {
                            Utilities.Properties.Settings.Default.MementoData = new SerializableStringDictionary();
                            Utilities.Properties.Settings.Default.SafeSave();
                        }
                    });
            }
        }

        public static void Set<T>(Type type, T t) where T : class, new()
        {
            Set<T>(type.FullName, t);
        }

        public static void Set<T>(Type type, string key, T t) where T : class, new()
        {
            Set<T>(type.FullName + "(" + key + ")", t);
        }

        /// <summary>
        /// A null object removes the key; otherwise its XML replaces any earlier value. The
        /// settings are saved in both cases.
        /// </summary>
        private static void Set<T>(string key, T t) where T:class, new()
        {
            EnsureMementoDataCreated();
            
            ProgressUtils.InvokeOnUIThread(
                delegate()
                {
                    if (t == null)
                    {
                        Utilities.Properties.Settings.Default.MementoData.Remove(key);
                    }
                    else
                    {
                        XmlSerializer ser = CreateXmlSerializer(typeof(T));
                        StringWriter writer = new StringWriter();
                        // Serialized without xsn, so the stored string keeps the namespace
                        // attributes. Get reads either form.
                        ser.Serialize(writer, t);
                        writer.Flush();

                        Utilities.Properties.Settings.Default.MementoData[key] = writer.GetStringBuilder().ToString();
                    }

                    Utilities.Properties.Settings.Default.SafeSave();
                }
            );
            return;
        }

        public static void Set<T>(Control control, T t) where T : class, new()
        {
            Set<T>(control.GetType(), control.Name, t);
        }

        /// <summary>
        /// Equal means byte-identical serialized XML. Members XmlSerializer skips are ignored, and
        /// the order of collection items counts.
        /// </summary>
        public static bool DeepCompare<T>(T a, T b) where T:class, new()
        {
            MemoryStream memA = new MemoryStream();
            MemoryStream memB = new MemoryStream();
            Memento.SetXml<T>(a, memA);
            Memento.SetXml<T>(b, memB);
            memA.Flush();
            memB.Flush();
            // Differing lengths settle the result without copying either buffer.
            if (memA.Length != memB.Length)
            {
                return false;
            }
            byte[] bytesA = memA.ToArray();
            byte[] bytesB = memB.ToArray();
            for (int i = 0; i < bytesA.Length; i++)
            {
                if (bytesA[i] != bytesB[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Derives from InvalidOperationException, so handlers for that type still catch it. Filename
    /// is the file that failed to parse.
    /// </summary>
    public class CorruptXMLException : InvalidOperationException
    {
        public readonly string Filename;
        public CorruptXMLException(string message, string filename, Exception innerException) : base(message, innerException)
        {
            Filename = filename;
        }
    }
}
