using System;
using System.Collections.Generic;

namespace Synozo
{
	public class TagValidator
	{
		/// <summary>
		/// Checks whether the given paragraph tag is valid in the context of the given tag stack.
		/// </summary>
		/// <param name="stack">The tag stack.</param>
		/// <param name="tag">The paragraph tag.</param>
		/// <param name="addTag">flag to indicate whether to add the tag on the stack.
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public static bool IsParagraphTagValid(List<ScrTag> stack, ScrTag tag, bool addTag)
		{
			// if the stack is empty return true.
			if (stack.Count == 0)
			{
				if (addTag)
				{
					stack.Add(tag);
				}
				return true;
			}

			// Searches from the top of the stack down to the nearest tag whose Marker is in
			// OccursUnderList.
			List<string> occursUnder = tag.OccursUnderList;

			// no checks needed if OccursUnderList is empty
			if (occursUnder.Count == 0)
			{
				if (addTag)
				{
					stack.Add(tag);
				}
				return true;
			}

			// look up the stack
			for (int idx = stack.Count - 1; idx >= 0; idx--)
			{
				// valid if this is in the occurs under list and rank check succeeds
				if (occursUnder.Contains(stack[idx].Marker))
				{
					// The tag is valid there if that entry is the top, the tag has rank 0, or the
					// entry just above it ranks no higher than the tag.
					if (stack.Count - 1 == idx			// top of hierarchy or
						|| tag.Rank == 0				// always returns true for chapters and verse or
						|| stack[idx + 1].Rank <= tag.Rank)	// tags in stack above to this tag
					{
						// if desired add tag to stack...trim if required
						if (addTag)
						{
							// Example: stack [a,b,c] with a match at b gives [a,b,tag], so every
							// entry above the match is dropped before the push.
							if (stack.Count - 1 > idx)
							{
								stack.RemoveRange(idx + 1, stack.Count - idx - 1);
							}

							stack.Add(tag);
						}
						return true;
					}
				}
			}
			// No entry accepted it, and the stack is left unchanged.
			return false;
		}

	}
}
