using System;

namespace Synozo.ProjectComments
{
	public static class CommentComparer
	{
		#region Constant

		/// <summary>
		/// Constant scores for comment user assignment types.
		/// </summary>
		const int unassignedScore = 1, teamScore = 2, reviewedScore = 3, assignedUserScore = 4;

		#endregion

		#region Methods

		/// <summary>
		/// Compare comments by verse and, if verses are the same, by comment start position.
		/// </summary>
		/// <param name="a">Comment to compare</param>
		/// <param name="b">Comment to compare</param>
		/// <returns>Positive if a comes after b, 0 of identical and negative if a comes before b</returns>
		public static int VerseComparer(CommentThread a, CommentThread b)
		{
			int compareBook = a.VerseRef.CompareTo(b.VerseRef);
			if (compareBook != 0)
				return compareBook;
			// Ties on verse fall back to the first comment's start position, so this reads
			// Comments[0] of both threads and a thread with no comments cannot be compared here.
			return a.Comments[0].StartPosition.CompareTo(b.Comments[0].StartPosition);
		}

		/// <summary>
		/// For newer comments to appear above older comments
		/// </summary>
		public static int DateComparer(CommentThread a, CommentThread b)
		{
			// Arguments are swapped so a later creation date gives a negative result and sorts
			// first.
			return (b.CreationDate).CompareTo(a.CreationDate);
		}

		/// <summary>
		/// Compares comments that are assigned.
		/// Comments are grouped by assignment type ("Unassigned", "Team", "Reviewed" or a user),
		/// in descending order of assignment type.
		/// Within those, they will ordered by who they are assigned to.
		/// </summary>
		/// <param name="a">First comment</param>
		/// <param name="b">Second comment</param>
		/// <returns>0 if equal, negative if the first comment comes first else positive</returns>
		public static int AssignedToComparer(CommentThread a, CommentThread b)
		{
			string assignedUserA = a.AssignedUser, assignedUserB = b.AssignedUser;
			int scoreA = CalculateScore(assignedUserA), scoreB = CalculateScore(assignedUserB);
			if (scoreA == scoreB)
			{
				// Two separate cases here. Order unassigned comments by the user of the first comment, everything else by assignedUser.
				if (scoreA == unassignedScore)
				{
					// Ordinal comparison keeps the order independent of the current culture.
					return string.Compare(a.Comments[0].User, b.Comments[0].User, StringComparison.Ordinal);
				}

				return string.Compare(assignedUserA, assignedUserB, StringComparison.Ordinal);
			}

			// Reversed so higher scores sort first: assigned users, then reviewed, then team, then
			// unassigned. Scores are 1 to 4, so the difference stays small, e.g. user (4) against
			// team (2) gives -2.
			return scoreB - scoreA;
		}

		static int CalculateScore(string userName)
		{
			string comparisonUserName = userName;

			// Only an exact empty string counts as unassigned; a null name falls through to the
			// assigned user score.
			if (comparisonUserName == "")
				return unassignedScore;
			if (comparisonUserName == "Team")
				return teamScore;
			if (comparisonUserName == CommentThread.reviewedUser)
				return reviewedScore;
			return assignedUserScore;
		}

		#endregion
	}
}
