using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetLoc;

namespace Synozo
{
	public sealed class ProjectUser
	{
        [LocalizeAttribute()]
        public enum Roles
        {
            Administrator,
            TeamMember,
            Consultant,
            Observer,
            None
        };

        /// <summary>
        /// A book (optionally restricted to some chapters) that a user can work with
        /// </summary>
        public class Book : IComparable<Book>
        {
            [XmlAttribute]
            public string Id;

            [XmlElement("Chapter")]
            public List<string> Chapters = new List<string>();

            /// <summary>
            /// Do this book permission and the specified one cover any of the same chapters?
            /// </summary>
            public bool Overlaps(Book b)
            {
                if (Id != b.Id)
                    return false;

                // An empty chapter list means the whole book, so it overlaps any entry for the
                // same book.
                if (Chapters.Count == 0 || b.Chapters.Count == 0)
                    return true;

                return Chapters.Intersect(b.Chapters).Any();
            }

            public int CompareTo(Book other)
            {
                // CompareTo orders books by canonical position, so List.Sort puts them in canon
                // order.
                int bookNum = Canon.BookIdToNumber(Id);
                return bookNum.CompareTo(Canon.BookIdToNumber(other.Id));
            }
        }

        /// <summary>
        /// The user name.
        /// </summary>
        [XmlAttribute]
        public string UserName = "";

        /// <summary>
        /// Who created the project (this is used to sort the users so the creator is always first)
        /// </summary>
        [XmlAttribute]
        public bool FirstUser;

        /// <summary>
        /// The user's role within the project.
        /// </summary>
        [XmlIgnore]
        public Roles Role
        {
            get
            {
                Roles Role;
                // An unrecognised or missing role string falls back to Observer, which is
                // read-only, rather than throwing.
                try { Role = (Roles)Enum.Parse(typeof(Roles), this.RoleString); }
                catch (ArgumentException) { Role = Roles.Observer; }
                return Role;
            }
            set
            {
                this.RoleString = value.ToString();
            }
        }

        /// <summary>
        /// The user's role within the project.
        /// </summary>
        [XmlElement("Role")]
        public string RoleString = Roles.Observer.ToString();

		/// <summary>
		/// What books the user can work with
		/// </summary>
		[XmlElement]
		public bool AllBooks;

		/// <summary>
		/// What specific books the user can work with
		/// </summary>
		[XmlArray("Books")]
        [XmlArrayItem("Book")]
        public List<Book> Books = new List<Book>();

		/// <summary>
		/// Does the user have administrator rights on any project?
		/// </summary>
		[XmlIgnore]
		public static bool AmAdministratorForAnyProject
        {
            get
            {
                // Check all the projects
                IEnumerable<ScrText> scrTexts = ScrTextCollection.ScrTexts( false, false );
                // Passes false so that looping over all projects never shows warning dialogs.
                return scrTexts.Any( scr => AmAdministrator( scr, false ) );
			}
		}

        /// <summary>
        /// Can this user edit the specified chapter of the specified book?
        /// When chapter is null, the user must be able to edit all chapters of the book.
        /// </summary>
        /// <param name="book">Book ID</param>
        /// <param name="chapter">Chapter, or null for the whole book</param>
        /// <returns>If the user can edit</returns>
        public bool CanEdit( string book, string chapter )
        {
            // Read-only roles are checked first so that AllBooks or listed books never grant
            // editing to Observers, Consultants or None.
            if (BooksAlwaysReadonly)
                return false;

            if (AllBooks)
                return true;

            if (book == null)
                return false;

            if (chapter != null)
                return Books.Any(b => b.Id == book && (b.Chapters.Count == 0 || b.Chapters.Contains(chapter)));

            // With no chapter given, only an entry for this book with an empty chapter list grants
            // the whole book; a chapter-restricted entry is not enough.
            return Books.Any(b => b.Id == book && b.Chapters.Count == 0);
        }

		/// <summary>
		/// Can this user edit anything in this book?
		/// </summary>
		public bool CanEditAnywhere()
		{
			if ( BooksAlwaysReadonly )
                return false;

            if (AllBooks)
                return true;

            return Books.Count > 0;
		}

		/// <summary>
		/// Can this user edit this chapter of this book?
		/// </summary>
		public static bool CanEdit( ScrText scrText, string book, string chapter )
        {
            // Without a project, or with no user data for it, editing is allowed; only a listed
            // user can be refused.
            if (scrText == null)
                return true; // Book N/A in this project

            if (!scrText.Editable)
                return false; // non-scripture texts can't be editted from within PT

            // Projects not present in the collection are treated as unrestricted.
            if (!ScrTextCollection.IsPresent(scrText.Name))
                return true;

            var scrInfo = ProjectUsers.Get( scrText.Name );
			if ( scrInfo.Data == null )
                return true; // No user security

			var currentUser = scrInfo.GetUser( SynozoUser.UserName );

			// A user missing from the project's user list cannot edit.
			return currentUser != null && currentUser.CanEdit( book, chapter );
		}

        /// <summary>
        /// Does this scripture text have chapter-based permissions that override
        /// book-based permissions? This is for study bibles, which don't have books.
        /// </summary>
        public static bool MustEditByChapter( ScrText scrText, string book )
        {
            if ( !scrText.Editable )
                return false; // non-scripture texts can't be editted from within PT

            if ( !ScrTextCollection.IsPresent( scrText.Name ) )
                return false;

            // Study bibles always require chapter-based checks, whatever the user's entries.
            if ( scrText.IsStudyBible )
                return true;

            var scrInfo = ProjectUsers.Get( scrText.Name );
            if ( scrInfo.Data == null )
                return false; // No user security

            var currentUser = scrInfo.GetUser( SynozoUser.UserName );

            if ( currentUser == null )
                return false;

            // CanEdit is false (indicating a problem) if the user cannot edit the whole book.
            // Yet they are only restricted on some chapters of the book.
            return !currentUser.CanEdit( book, null ) && !currentUser.BooksAlwaysReadonly &&
                   currentUser.Books.Any( b => b.Id == book && b.Chapters.Count != 0 );
        }

        public static string[] WhoCanEdit(ScrText scrText, string book, string chapter)
        {
            // Null means no user security applies, which callers can tell apart from an empty
            // array meaning nobody can edit.
            if (scrText == null)
                return null;

            var scrInfo = ProjectUsers.Get( scrText.Name );
            if (scrInfo.Data == null)
                return null;

            return scrInfo.Data.Users.Where(pu => pu.CanEdit(book, chapter)).Select(pu => pu.UserName).ToArray();
        }

        public static IEnumerable<string> WhoCanEditAnywhere(ScrText scrText)
        {
            // Yields nothing both for a missing project and for a project without user data.
            if (scrText == null)
                yield break;

            var scrInfo = ProjectUsers.Get(scrText.Name);
            if (scrInfo.Data == null)
                yield break;

            foreach (var pu in scrInfo.Data.Users)
            {
                if (pu.CanEditAnywhere())
                    yield return pu.UserName;
            }
        }

		/// <summary>
		/// Does the current user have administrator rights on this user project?
		/// </summary>
		public static bool AmAdministrator( ScrText scrText, bool warning )
        {
            var scrInfo = ProjectUsers.Get( scrText.Name );
			// With no user data every user counts as administrator, so the warning is never shown.
			if ( scrInfo.Data == null )
                return true; // No user security

			var currentUser = scrInfo.GetUser( SynozoUser.UserName );
			if ( currentUser != null && currentUser.Role == Roles.Administrator )
                return true;

			// The warning dialog is shown only when asked, so callers can test rights silently.
			if ( warning )
				MessageBox.Show( Localizer.Str( "This is only available to administrators." ), Localizer.Str( "Synozo" ),
					MessageBoxButtons.OK, MessageBoxIcon.Warning );

			return false;
		}

		public static bool AmAdministratorOrTeamMember( ScrText scrText, bool warning )
        {
            var scrInfo = ProjectUsers.Get( scrText.Name );
			if ( scrInfo.Data == null )
                return true; // No user security

			var currentUser = scrInfo.GetUser( SynozoUser.UserName );
			if ( currentUser != null )
			{
				if ( currentUser.Role == Roles.Administrator ||
					currentUser.Role == Roles.TeamMember )
                    return true;
			}

			if ( warning )
				MessageBox.Show( Localizer.Str( "This is only available to administrators or team members." ), Localizer.Str( "Synozo" ),
					MessageBoxButtons.OK, MessageBoxIcon.Warning );

			return false;
		}

		/// <summary>
		/// Does the current user have any role not observer in the project?
		/// </summary>
		public static bool HaveRoleNotObserver( ScrText scrText )
        {
            var scrInfo = ProjectUsers.Get( scrText.Name );
			if ( scrInfo.Data == null )
                return true; // No user security

			var currentUser = scrInfo.GetUser( SynozoUser.UserName );
			// A user missing from the list counts as an observer here.
			return currentUser != null && currentUser.Role != Roles.Observer && currentUser.Role != Roles.None;
		}

		/// <summary>
		/// Warn if the current user has the observer role in the project.
		/// </summary>
		public static bool WarnObservers( ScrText scrText )
        {
            // Returns true when access is refused, after warning the user.
            if ( HaveRoleNotObserver( scrText ) ) return false;

            MessageBox.Show( Localizer.Str( "This is not available to observers." ), Localizer.Str( "Synozo" ),
                MessageBoxButtons.OK, MessageBoxIcon.Warning );

            return true;
        }

		/// <summary>
        /// Can the user only view and not edit the books?  This can happen for users
		/// with Observer or Consultant project roles.
		/// </summary>
		public bool BooksAlwaysReadonly
        {
            get { return Role == Roles.Observer || Role == Roles.Consultant || Role == Roles.None; }
        }

        /// <summary>
        /// Rate the precedence order of two project users
        /// </summary>
        /// <param name="a">First project user</param>
        /// <param name="b">Second project user</param>
        /// <returns>Difference of the precedence levels</returns>
        public static int ComparePrecedence(ProjectUser a, ProjectUser b)
        {
            // For the project admin, use FirstUser as the key for sorting
            if (a.Role == Roles.Administrator && b.Role == Roles.Administrator)
            {
                // Between two administrators the project creator ranks higher, returning 1 when
                // only a is FirstUser; two non-first administrators tie at 0.
                if ( a.FirstUser && !b.FirstUser)
                {
                    return 1;
                }

                if (!a.FirstUser && b.FirstUser)
                {
                    return -1;
                }

                return 0;
            }

            // Roles are declared from Administrator down to None, so negating the enum order makes
            // higher-privilege roles compare greater; e.g. TeamMember vs Observer gives -(1-3) =
            // 2.
            return -a.Role.CompareTo(b.Role);
        }

        /// <summary>
        /// Give the user permission to edit the specified book, if they don't already have permission.
        /// </summary>
        public static void AddPermisionToEditBook(ScrText scrText, int bookNum)
        {
            var scrInfo = ProjectUsers.Get(scrText.Name);
            if (scrInfo.Data == null)
                return;

            var currentUser = scrInfo.GetUser(SynozoUser.UserName);

            if (currentUser == null)
                return;

            // If user can't already edit the book, give them permission to edit it.
            if (!currentUser.CanEdit(Canon.BookNumberToId(bookNum), null))
            {
                // Chapter-restricted entries for this book are dropped before a whole-book entry
                // is added, so the book ends with a single unrestricted entry.
                currentUser.Books.RemoveAll(b => b.Id == Canon.BookNumberToId(bookNum));
                currentUser.Books.Add(new Book {Id = Canon.BookNumberToId(bookNum)});
                // Sorting uses CompareTo, which orders by canonical book number rather than by the
                // Id string.
                currentUser.Books.Sort();
                Trace.TraceInformation("Create Books Form after add Writable " + string.Join(" ", currentUser.Books.Select(bk => bk.Id).ToArray()));

                // Marked dirty before saving so the change is written out.
                scrInfo.MarkAsDirty();
                scrInfo.Save();
            }
        }

        /// <summary>
        /// For debugging. Returns the user name and the role
        /// </summary>
        public override string ToString()
        {
            return UserName + "/" + RoleString;
        }
	}
}
