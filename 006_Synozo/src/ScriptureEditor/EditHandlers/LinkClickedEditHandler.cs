/*
 * Turns clicks on link text in the editor into actions. On mouseup, GetLink reads the clicked
 * element's first child text and keeps it only if it starts with "link:". A "link:prj:" link is
 * split on dots, checked, and resolved to a project and/or a verse reference, then passed to
 * LinkClicked subscribers. A "link:fig:" link opens a FigureDisplayForm for the named file. On
 * mousemove over a link the cursor becomes a hand. S_OK is returned only when a link was acted on;
 * otherwise S_FALSE lets the event carry on.
 */
using System;
using System.Windows.Forms;
using NetLoc;
using Synozo.FormattedEditor;
using quavitra;

namespace Synozo.ScriptureEditor.EditHandlers
{
    internal class LinkClickedEditHandler : BasicEditHandler
    {
        private readonly EditHandlerContext context;

        public event EventHandler<LinkClickedEventArgs> LinkClicked;

        public LinkClickedEditHandler(FormattedEditorControl editor, EditHandlerContext context) : base(editor)
        {
            this.context = context;
        }

        public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (e.EventType.Equals("mouseup"))
            {
                // Clicks on anything that is not link text fall through with S_FALSE, so normal
                // editing clicks are unaffected.
                var link = GetLink(e.SrcElement);
                if (link == null)
                    return HRESULT.S_FALSE;

                if (link.StartsWith("link:prj:"))
                {
                    // "link:prj:" is 9 characters, so Substring(9) leaves only the payload; for
                    // example "link:prj:ABC.GEN.3.16" gives the pieces ABC, GEN, 3 and 16.
                    var pieces = link.Substring(9).Split('.');
                    ScrText scrText = null;
                    VerseRef verseRef = null;
                    // Only 1, 3 or 4 pieces are accepted: a project alone, a book-chapter-verse,
                    // or a project followed by book-chapter-verse.
                    if (pieces.Length == 0 || pieces.Length == 2 || pieces.Length > 4)
                    {
                        MessageBox.Show(Localizer.Str("Project link format must be 'Project', 'Book.Chapter.Verse', or 'Project.Book.Chapter.Verse'"), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return HRESULT.S_FALSE;
                    }
                    // With 1 or 4 pieces the first piece is a project name, and it must be
                    // installed before the link goes any further.
                    if (pieces.Length == 1 || pieces.Length == 4)
                    {
                        scrText = ScrTextCollection.Find(pieces[0]);
                        if (scrText == null)
                        {
                            MessageBox.Show(string.Format(Localizer.Str("{0} not installed"), pieces[0]), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return HRESULT.S_FALSE;
                        }
                    }
                    if (pieces.Length == 3 || pieces.Length == 4)
                    {
                        // The project named in the link supplies the versification; a 3-piece link
                        // uses the versification of the text being edited.
                        verseRef = new VerseRef { Versification = scrText == null ? context.ScriptureText.Versification : scrText.Versification };
                        // The reference is always the last three pieces, so it is found the same
                        // way with or without a project prefix: GEN, 3, 16 gives "GEN 3:16".
                        string vRef = pieces[pieces.Length - 3] + " " + pieces[pieces.Length - 2] + ":" + pieces[pieces.Length - 1];
                        // Text that cannot be parsed throws; its message is shown to the user and
                        // the click is not handled.
                        try
                        {
                            verseRef.Parse(vRef);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return HRESULT.S_FALSE;
                        }
                        // Parsing can succeed and still give a reference that is not valid, so
                        // this is checked separately.
                        if (!verseRef.Valid)
                        {
                            MessageBox.Show(string.Format(Localizer.Str("Invalid reference: {0}"), vRef), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return HRESULT.S_FALSE;
                        }
                    }
                    if (LinkClicked != null)
                    {
                        // ScrText is null for a 3-piece link and VerseRef is null for a 1-piece
                        // link, so subscribers must handle both.
                        LinkClickedEventArgs args = new LinkClickedEventArgs(scrText, verseRef);
                        LinkClicked(this, args);
                    }
                    return HRESULT.S_OK;
                }
                else if (link.StartsWith("link:fig:"))
                {
                    // "link:fig:" is also 9 characters, so the rest of the string is the figure
                    // file name.
                    string name = link.Substring(9);
                    FigureDisplayForm frm = new FigureDisplayForm(context.ScriptureText, name);
                    frm.Show(editorControl);
                    return HRESULT.S_OK;
                }
            }
            else if (e.EventType.Equals("mousemove"))
            {
                var link = GetLink(e.SrcElement);
                // Only sets the hand cursor and still returns S_FALSE, so mouse movement is never
                // consumed here.
                if (link != null)
                    editorControl.Cursor = Cursors.Hand;
            }
            return HRESULT.S_FALSE;
        }

        /// <summary>
        /// Only the first child node is checked, so link text must be the element's first text
        /// node; any other layout gives null.
        /// </summary>
        private string GetLink(IHTMLElement elem)
        {
            var node = elem as IHTMLDOMNode;
            if(node == null || !node.hasChildNodes())
                return null;

            var child = node.childNodes.item(0) as IHTMLDOMNode;
            if (child == null || child.nodeValue == null)
                return null;

            var value = child.nodeValue.ToString();
            if (!value.StartsWith("link:"))
                return null;

            return value;
        }

    }

    /// <summary>
    /// Carries the project and reference resolved from a project link; either field can be null, as
    /// set in PreHandleEvent.
    /// </summary>
    public class LinkClickedEventArgs : EventArgs
    {
        public readonly ScrText ScrText;
        public readonly VerseRef VerseRef;

        public LinkClickedEventArgs(ScrText scrText, VerseRef verseRef)
        {
            ScrText = scrText;
            VerseRef = verseRef;
        }
    }
}
