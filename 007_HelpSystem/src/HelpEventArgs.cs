using System;

namespace HelpSystem
{
	/// <summary>A help topic was opened (expanded) in a help page: its Id.</summary>
	public class HelpItemOpenedEventArgs : EventArgs
	{
		public string Id { get; set; }
	}

	/// <summary>The help was searched for a text.</summary>
	public class HelpSearchedEventArgs : EventArgs
	{
		public HelpSearchedEventArgs(string searchString)
		{
			SearchString = searchString;
		}

		public string SearchString { get; private set; }
	}
}
