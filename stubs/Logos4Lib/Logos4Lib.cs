// Stands in for the COM type library of the outside Bible-library program that LogosAccess and the
// SelectResources form drive (launcher, application, navigation request, data types, library). The
// program isn't installed here: the launcher finds no running application and can't start one, so
// no application object is ever handed out (its library would be empty).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Logos4Lib
{
	/// <summary>Finds the running application and starts it.</summary>
	public class LogosLauncher
	{
		/// <summary>The running application; null, since the program isn't running here.</summary>
		public LogosApplication Application
		{
			get { return null; }
		}

		/// <summary>Fails: the program isn't installed here.</summary>
		public void LaunchApplication(string commandLine)
		{
			throw new COMException("The Bible library program is not installed.");
		}
	}

	/// <summary>A running application: its version, data types and library, and navigation.</summary>
	public class LogosApplication
	{
		private readonly LogosDataTypes dataTypes = new LogosDataTypes();
		private readonly LogosLibrary library = new LogosLibrary();

		public int ApiVersion
		{
			get { return 1; }
		}

		public LogosDataTypes DataTypes
		{
			get { return dataTypes; }
		}

		public LogosLibrary Library
		{
			get { return library; }
		}

		public LogosNavigationRequest CreateNavigationRequest()
		{
			return new LogosNavigationRequest();
		}

		/// <summary>The application would open the request in a window; there is none here.</summary>
		public void Navigate(LogosNavigationRequest request)
		{
		}
	}

	/// <summary>What the application is asked to show: a resource at a reference or a headword.</summary>
	public class LogosNavigationRequest
	{
		public LogosDataTypeReference reference;
		public string ResourceId;
		public string HeadwordLanguage;
		public string Headword;
	}

	/// <summary>The application's data types, by name ("Bible", ...).</summary>
	public class LogosDataTypes
	{
		public LogosDataType GetDataType(string name)
		{
			return new LogosDataType(name);
		}
	}

	/// <summary>A data type, which reads references written in its own form.</summary>
	public class LogosDataType
	{
		private readonly string name;

		public LogosDataType(string name)
		{
			this.name = name;
		}

		public LogosDataTypeReference ParseReference(string text)
		{
			return new LogosDataTypeReference(name, text.Trim());
		}
	}

	/// <summary>A reference of a data type, e.g. Bible "Genesis 1:3".</summary>
	public class LogosDataTypeReference
	{
		public LogosDataTypeReference(string dataType, string text)
		{
			DataType = dataType;
			Text = text;
		}

		public string DataType { get; private set; }

		public string Text { get; private set; }
	}

	/// <summary>The resources the application holds: none here.</summary>
	public class LogosLibrary
	{
		private readonly List<LogosResourceInfo> resources = new List<LogosResourceInfo>();

		public LogosResourceInfoCollection GetResourcesByResourceType(string resourceType)
		{
			return new LogosResourceInfoCollection(resources.FindAll(r => r.ResourceType == resourceType));
		}
	}

	/// <summary>One resource of the library.</summary>
	public class LogosResourceInfo
	{
		public string Title;
		public string ResourceId;
		public string ResourceType;
	}

	/// <summary>Resources of one type.</summary>
	public class LogosResourceInfoCollection : IEnumerable
	{
		private readonly List<LogosResourceInfo> items;

		public LogosResourceInfoCollection(List<LogosResourceInfo> items)
		{
			this.items = items;
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
