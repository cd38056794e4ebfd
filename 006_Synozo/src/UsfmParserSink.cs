/*
 * Defines the callbacks a USFM parser reports to, with one virtual method per kind of content,
 * each receiving the current parser state. Every method here does nothing, so a subclass overrides
 * only the events it needs and the rest are dropped. Start and End methods come in pairs by name,
 * and a subclass that opens output in a Start override is expected to close it in the matching End
 * override.
 */
namespace Synozo
{
	public class UsfmParserSink
	{
		public virtual void GotMarker(UsfmParserState state, string marker)
		{
		}

		public virtual void StartBook(UsfmParserState state, string marker, string code)
		{
		}

		public virtual void EndBook(UsfmParserState state, string marker)
		{
		}

		/// <summary>
		/// Chapter and Verse are single events with no End counterpart, and their numbers arrive as
		/// strings, not parsed integers.
		/// </summary>
		public virtual void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
		{
		}

		public virtual void Verse(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
		{
		}

		public virtual void StartPara(UsfmParserState state, string marker, bool unknown)
		{
		}

		public virtual void EndPara(UsfmParserState state, string marker)
		{
		}

		public virtual void StartChar(UsfmParserState state, string markerWithoutPlus, bool closed, bool unknown)
		{
		}

		public virtual void EndChar(UsfmParserState state, string marker)
		{
		}

		public virtual void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
		{
		}

		public virtual void EndNote(UsfmParserState state, string marker)
		{
		}

		public virtual void StartTable(UsfmParserState state)
		{
		}

		public virtual void EndTable(UsfmParserState state)
		{
		}

		public virtual void StartRow(UsfmParserState state, string marker)
		{
		}

		public virtual void EndRow(UsfmParserState state, string marker)
		{
		}

		public virtual void StartCell(UsfmParserState state, string marker, string align)
		{
		}

		public virtual void EndCell(UsfmParserState state, string marker)
		{
		}

		public virtual void Text(UsfmParserState state, string text)
		{
		}

		/// <summary>
		/// Unmatched, Link, Figure and OptBreak are also single events with no Start or End pair.
		/// </summary>
		public virtual void Unmatched(UsfmParserState state, string marker)
		{
		}

		public virtual void Link(UsfmParserState state, string marker, string display, string target)
		{
		}

		public virtual void Figure(UsfmParserState state, string marker, string desc, string file, string size, string loc, string copy, string caption, string reference)
		{
		}

		public virtual void StartSidebar(UsfmParserState state, string marker, string category, bool closed)
		{
		}

		public virtual void EndSidebar(UsfmParserState state, string marker)
		{
		}

		public virtual void OptBreak(UsfmParserState state)
		{
		}
	}
}
