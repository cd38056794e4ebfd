using System;

namespace Synozo
{
	/// <summary>
	/// Defines the methods needed to get text for other classes to display.
	/// </summary>
	public interface IGetText
	{
		/// <summary>
		/// Gets text.
		/// </summary>
		/// <param name="vref">Verse reference.</param>
		/// <param name="singleChapter">Whether single chapter.</param>
		/// <param name="doMapIn">Whether to do map in.</param>
		/// <returns>A <see cref="System.String"/>.</returns>
		string GetText(VerseRef vref, bool singleChapter, bool doMapIn);

		/// <summary>
		/// Clients of this interface can subscribe to this event to be notified
		/// when text that this object is providing changes.
		/// </summary>
		event EventHandler<TextChangedEventArgs> TextChanged;
	}
}
