using System;
using System.Xml;
using System.Xml.Serialization;

namespace Utilities
{
    /// <typeparam name="T">the mark grouping class object</typeparam>
	public struct Enum<T> : IComparable<Enum<T>> where T : class, Utilities.EnumType
	{
		#region Member Variables
		/// <summary>
		/// Static, so one default is shared by every value of the same Enum&lt;T&gt;. Any value
		/// whose own string is null, including default(Enum&lt;T&gt;), reads as this default.
		/// </summary>
		private static string defaultValue;
		private string internalValue;
		#endregion

		/// <summary>
		/// Constructor for initializing the structure.
		/// </summary>
		/// <param name="value">the initial value</param>
		public Enum(string value)
		{
			internalValue = value;
		}

		/// <summary>
		/// Set the overall default value for the structure.
		/// </summary>
		/// <param name="value">the new default value</param>
		public static void SetDefault(string value)
		{
			defaultValue = value;
		}

		/// <summary>
		/// Property that holds the value of the option
		/// </summary>
		[XmlText]
		public string InternalValue
		{
			// A later SetDefault call changes what every unset instance reports.
			get { return internalValue ?? defaultValue; }
			set { internalValue = value; }
		}

		/// <summary>
		/// Provides equality and hashing
		/// </summary>
		public override int GetHashCode()
		{
			if (this.InternalValue == null)
				return 0;
			return this.InternalValue.GetHashCode();
		}

		/// <summary> Do we equal the given object? </summary>
		public override bool Equals(object obj)
		{
			// Equality, hashing, ordering and ToString all use InternalValue. An unset value
			// therefore equals an explicit one holding the current default.
			if (obj is Enum<T>)
				return ((Enum<T>)obj).InternalValue == this.InternalValue;
			return false;
		}

		/// <summary>
		/// The comparison operator.
		/// </summary>
		/// <param name="other">The structure to be tested.</param>
		public int CompareTo(Enum<T> other)
		{
			// Ordinal comparison, and a null value sorts before any string.
			return String.Compare(this.InternalValue, other.InternalValue, StringComparison.Ordinal);
		}

		/// <summary>
		/// Generic implmentation.
		/// </summary>
        /// <returns>Internal string</returns>
		public override string ToString()
		{
			return this.InternalValue;
		}

		/// <summary>
		/// The == operator.
		/// </summary>
		/// <param name="se1">The first structure.</param>
		/// <param name="se2">The second structure.</param>
		/// <returns>true or false</returns>
		public static bool operator ==(Enum<T> se1, Enum<T> se2)
		{
			return (se1.InternalValue == se2.InternalValue);
		}

		/// <summary>
		/// The != operator.
		/// </summary>
		/// <param name="se1">The first structure.</param>
		/// <param name="se2">The second structure.</param>
		/// <returns>true or false</returns>

		public static bool operator !=(Enum<T> se1, Enum<T> se2)
		{
			return !(se1 == se2);
		}
	}
}
