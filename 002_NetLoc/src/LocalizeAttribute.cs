using System;

namespace NetLoc
{
	/// <summary>
	/// Marks an enum, property or method whose texts (or the LocKeys the method returns) are
	/// localized.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field)]
	public class LocalizeAttribute : Attribute
	{
	}
}
