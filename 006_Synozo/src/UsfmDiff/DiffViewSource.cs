using System.Collections.Generic;
using Synozo.ScriptureEditor;

namespace Synozo.UsfmDiff
{
    public class DiffViewSource : ScriptureViewSource
    {
        /// <summary>
        /// The standard views, and the transform that marks the changes over them
        /// (Synozo.DiffViews.Diff.xslt).
        /// </summary>
        public DiffViewSource()
            : base(true, new List<string> { "Synozo.DiffViews." }, new List<string>())
        {
        }

        /// <summary>
        /// Gets view by name, and optional parameters
        /// </summary>
        public ScriptureView GetViewByName(string name, DiffChangeStyle changeStyle)
        {
            // This can be DefaultView or null. A null view throws when it is rebuilt below.
            ScriptureView scriptureView = GetViewByName(name);

            // Any other change style adds no diff rules and keeps the base CSS as it is.
            string diffStyles = "";

            //  There are various ways that differences may be presented:
            if (changeStyle == DiffChangeStyle.OneColorBackground)
            {
                diffStyles = @".diffadd { background:lightgreen; font-weight: bold; text-decoration: none; color: Black; }
                    .diffremove { background:pink; text-decoration: none; color: Black; }";
            }
            else if (changeStyle == DiffChangeStyle.UnderlineStrikeThrough)
            {
                diffStyles = @".diffadd { color: #C00000; text-decoration: underline; }
                    .diffremove { color: #C00000; text-decoration: line-through; }";
            }
            else if (changeStyle == DiffChangeStyle.Underlinesuperscript)
            {
                diffStyles = @".diffadd { color: #C00000; text-decoration: underline; }
                    .diffremove { color: #C00000; text-decoration: none; vertical-align: text-top; font-size: 0.66em; }";
            }

            // The diff transform imports the base view's forward transform and marks the changes.
            string xsltForward = LoadFile("Diff.xslt").Replace("view:BaseView.xslt", "view:" + scriptureView.Name + ".xslt");

            // Rebuild the view using the new settings from above and the base view's settings.
            scriptureView = new ScriptureView(scriptureView.Name,
                xsltForward,
                scriptureView.XsltReverse,
                scriptureView.Css + diffStyles,
                scriptureView.Settings);
            scriptureView.XmlResolver = new ScriptureViewXmlResolver(this);
            scriptureView.ViewSource = this;

            return scriptureView;
        }
    }
}
