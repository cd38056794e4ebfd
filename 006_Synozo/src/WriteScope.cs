using System;
using System.Linq;

namespace Synozo 
{

    /// <summary>
    /// The part of the SynozoData model that is being updated for a change.
    /// </summary>
    public sealed class WriteScope {

        /// <summary>
        /// Segments from the root, such as projects/NAME/data/books/BOOK/CHAPTER; never holds a
        /// null segment.
        /// </summary>
        private readonly string[] path;

        /// <summary>
        /// Creates a new <see cref="WriteScope" /> for the given path.
        /// </summary>
        public WriteScope(params string[] path) {
            // Everything from the first null onward is dropped, so ProjectText(name, null, null)
            // becomes projects/name/data/books and stands for all books.
            this.path = path.TakeWhile(p => p != null).ToArray();
        }

        /// <summary>
        /// Get whether this <see cref="WriteScope" /> contains the given other <see cref="WriteScope" />.
        /// </summary>
        public bool Contains(WriteScope scope) {
            // Containment means this path is a prefix of the other, so equal paths contain each
            // other and a shorter other path never qualifies.
            if (scope.path.Length < path.Length) {
                // Optimization.  Can't possibly contain the other write scope if longer.
                return false;
            }

            for (int i = 0; i < path.Length; i++) {
                // Different path.  We don't contain the given scope.
                if (scope.path[i] != path[i]) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get whether this <see cref="WriteScope" /> overlaps with the given other <see cref="WriteScope" />.
        /// </summary>
        public bool Overlaps(WriteScope scope) {
            // Overlap means either path is a prefix of the other: projects/A overlaps
            // projects/A/data/books/GEN, but two sibling books do not.
            return this.Contains(scope) || scope.Contains(this);
        }

        /// <summary>
        /// Gets whether this <see cref="WriteScope" /> contains the given verse.
        /// </summary>
        public bool ContainsVerse(string scrTextName, VerseRef verseRef) {
            // Only book and chapter reach the scope, so any verse in a chapter gives the same
            // answer.
            return ProjectText(scrTextName, verseRef.Book, verseRef.Chapter).Overlaps(this);
        }

        /// <summary>
        /// Gets whether this <see cref="WriteScope"/> overlaps with the given verse range.
        /// </summary>
        public bool OverlapsVerseRange(string scrTextName, VerseRef startRef, VerseRef endRef)
        {
            // First check project name
            if (ProjectName != scrTextName)
            {
                return false;
            }

            // The position of "books" is searched for rather than fixed, so any prefix before it
            // is accepted.
            int booksIndex = Array.IndexOf(path, "books");
            // If there is no books folder, the project scope must cover the entire project. E.g. a user group for a project only has access to
            // the project scope, which contains all write scopes to every book in the project.
            if (booksIndex == -1)
            {
                return ContainsEntireProjectData();
            }

            // If our scope is all book data or only data for a given book, we have to extract the book id or number to check for overlap
            if (path.Length > (booksIndex + 1))
            {
                // The segment after "books" is a book id; it must be converted to a number to
                // compare with the range bounds.
                int bookNum = Canon.BookIdToNumber(path[booksIndex + 1]);
                if (bookNum < startRef.BookNum || bookNum > endRef.BookNum)
                {
                    return false;
                }
                if (path.Length > (booksIndex + 2))
                {
                    // If we have a chapter specified, extract the chapter and do the chapter comparison
                    int chapter;
                    // A chapter segment that is not an integer is treated as no overlap.
                    if (!int.TryParse(path[booksIndex + 2], out chapter))
                    {
                        return false;
                    }
                    // Integer division by 1000 drops the last three digits, the verse, so book and
                    // chapter compare as one number, e.g. 1002003 / 1000 = 1002.
                    int bbbccc = VerseRef.GetBBBCCCVVV(bookNum, chapter, 0) / 1000;
                    int startBBBCCC = startRef.BBBCCCVVV / 1000;
                    int endBBBCCC = endRef.BBBCCCVVV / 1000;
                    if (bbbccc < startBBBCCC || bbbccc > endBBBCCC)
                    {
                        return false;
                    }
                }
            }
            // Reached when book and chapter fall in range, or when the scope stops at "books" and
            // so covers every book.
            return true;
        }

        public bool ContainsEntireProject() {
            // Covers no segments, "projects", or projects/NAME; path[0] is only read once the
            // length is known to be non-zero.
            return path.Length == 0 || path.Length <= 2 && path[0] == "projects";
        }

        public bool ContainsEntireProjectData() {
            // Also accepts projects/NAME/data; path[2] is only reached with exactly three
            // segments, because shorter "projects" paths already returned true.
            return path.Length == 0 || path.Length <= 2 && path[0] == "projects" || path.Length <= 3 && path[0] == "projects" && path[2] == "data";
        }


        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to all scrTexts.
        /// </summary>
        public static WriteScope AllProjects() {
            // A single segment is a prefix of every project scope, so this contains all of them.
            return new WriteScope("projects");
        }

        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to all data within a project.
        /// </summary>
        public static WriteScope EntireProject(string scrTextName) {
            return new WriteScope("projects", scrTextName);
        }

        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to the project metadata.
        /// </summary>
        public static WriteScope ProjectData(string scrTextName) {
            return new WriteScope("projects", scrTextName, "data");
        }

        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to the specified project file.
        /// </summary>
        public static WriteScope ProjectFile(string scrTextName, string relativePath) {
            var path = new System.Collections.Generic.List<string> { "projects", scrTextName, "data", "files" };
            // Either separator splits, so "a/b" and "a\b" give the same segments; a doubled or
            // leading separator yields an empty segment.
            path.AddRange(relativePath.Split('/', '\\'));
            return new WriteScope(path.ToArray());
        }

        /// <summary>
        /// Gets a <see cref="WriteScope"/> for the shared settings folder for Synozo.
        /// </summary>
        /// <returns>The shared settings folder <see cref="WriteScope"/></returns>
        public static WriteScope AllSettingsFiles()
        {
            return new WriteScope("settings", "files");
        }

        /// <summary>
        /// Gets a <see cref="WriteScope"/> for a file in the shared settings folder for Synozo.
        /// </summary>
        /// <param name="relativePath">The relative path.</param>
        /// <returns>The shared settings folder <see cref="WriteScope"/></returns>
        public static WriteScope SettingsFile(string relativePath)
        {
            var path = new System.Collections.Generic.List<string> {"settings", "files"};
            path.AddRange(relativePath.Split('/', '\\'));
            return new WriteScope(path.ToArray());
        }

        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to the project repository.
        /// </summary>
        public static WriteScope ProjectRepository(string scrTextName) {
            return new WriteScope("projects", scrTextName, "hg");
        }

        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to the project text data.
        /// </summary>
        public static WriteScope ProjectText(string scrTextName, string book, string chapter) {
            // Throws rather than let the null book truncate the path and silently widen the scope
            // to all books.
            if (chapter != null && book == null) {
                throw new ArgumentNullException("book");
            }
            // A null book or chapter ends the path there, giving a books-level or book-level
            // scope.
            return new WriteScope("projects", scrTextName, "data", "books", book, chapter);
        }

        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to all book texts.
        /// </summary>
        public static WriteScope ProjectText(string scrTextName) {
            return ProjectText(scrTextName, null, null);
        }

        /// <summary>
        /// Creates a <see cref="WriteScope" /> that represents writing to the text for a specific book.
        /// </summary>
        public static WriteScope ProjectText(string scrTextName, string book) {
            return ProjectText(scrTextName, book, null);
        }


        public static bool Overlaps(WriteScope scope1, WriteScope scope2) {
            // A null on either side counts as no overlap instead of throwing.
            return scope1 != null && scope2 != null && scope1.Overlaps(scope2);
        }

        public TextChangedEventArgs ToTextChanged(WriteLock writeLock) {
            var scrTextName = ProjectName;
            // Scopes outside any project or outside its text give null; projects/NAME still
            // overlaps and yields null book and chapter.
            if (scrTextName == null || !Overlaps(ProjectText(scrTextName))) {
                return null;
            }
            // Overlap with ProjectText guarantees path[3] is "books" when longer, so index 4 is
            // the book and 5 the chapter; missing ones stay null.
            var book = path.Length <= 4 ? null : path[4];
            var chapter = path.Length <= 5 ? null : path[5];
            return new TextChangedEventArgs(scrTextName, book, chapter, new ScrTextLock(writeLock, scrTextName, book, chapter));
        }

        /// <summary>
        /// Gets the <see cref="ScrText" /> name for this write scope, or null if not specific to a scrText.
        /// </summary>
        public string ProjectName {
            get { return path.Length < 2 || path[0] != "projects" ? null : path[1]; }
        }

        /// <summary>
        /// Gets the <see cref="Book" /> name for this write scope, or null if not specific to a book.
        /// </summary>
        public string BookName {
            // Requires "books" at index 3, so a book name is only reported for
            // projects/NAME/data/books/BOOK paths.
            get { return path.Length < 5 || path[3] != "books" ? null : path[4]; }
        }

        public override bool Equals(object obj) {
            // Equal only when all segments match in the same order.
            return (obj as WriteScope) == null ? false : path.SequenceEqual((obj as WriteScope).path);
        }

        public override int GetHashCode() {
            // XOR ignores order, so reordered paths share a hash; equal scopes still always hash
            // alike.
            return path.Aggregate(0, (current, p) => current ^ p.GetHashCode());
        }

        public override string ToString() {
            // e.g. projects/NAME/data/books/BOOK.
            return string.Join("/", path);
        }

    }

}
