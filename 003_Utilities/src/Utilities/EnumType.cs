namespace Utilities
{
	/// <summary>
	/// Marks a class that names the group of values of an Enum&lt;T&gt;.
	/// </summary>
	public interface EnumType
	{
	}
}
