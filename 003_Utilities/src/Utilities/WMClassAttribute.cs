using System;

namespace Utilities
{
	/// <summary>
	/// Names the X11 window class (WM_CLASS: instance name and class name) a form asks for, so
	/// the desktop groups its windows with the program's.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class WMClassAttribute : Attribute
	{
		public string Name { get; private set; }
		public string Class { get; private set; }

		public WMClassAttribute(string name, string className)
		{
			Name = name;
			Class = className;
		}
	}
}
