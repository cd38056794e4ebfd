/*
 * Shows and hides a tooltip inside a Gecko browser document as one absolutely positioned div,
 * found by a fixed id. Show looks the div up, creates it and appends it to the body if it is
 * absent, then replaces its text and rewrites its inline style. Hide removes the div from the body
 * if it is there. Because the id is the only link between calls, repeated Show calls update the
 * same element instead of adding new ones.
 */
using System.Drawing;
using Gecko;

namespace Adaptor
{
    public static class HtmlToolTip
    {
        /// <summary>
        /// The id is the only state shared by Show and Hide; both look the element up by it in the
        /// current document.
        /// </summary>
        private const string ToolTipId = "htmlTooltip_9469bf1f-2442-490b-9601-c50992b21db6";

        public static void Show(IHtmlEditorAdaptor browser, string tooltipText, Font tooltipFont, bool rtl, Point toolTipPos)
        {
            // Show needs browser.Control to be a FirefoxHtmlEditor; any other control makes this
            // cast throw InvalidCastException.
            var firefoxHtmlEditor = (FirefoxHtmlEditor)browser.Control;

            GeckoWebBrowser geckoWebBrowser = firefoxHtmlEditor;

            var element = GetToolTipElement(geckoWebBrowser);

            SetTextContent(firefoxHtmlEditor, element, tooltipText);

            SetElementAttributes(firefoxHtmlEditor, element, tooltipFont, rtl, toolTipPos);
        }

        /// <summary>
        /// Hide does nothing when no tooltip element exists, so calling it twice or before Show is
        /// harmless.
        /// </summary>
        public static void Hide(IHtmlEditorAdaptor browser)
        {
            Gecko.GeckoWebBrowser geckoWebBrowser = (GeckoWebBrowser)browser.Control;

            GeckoHtmlElement tooltip = geckoWebBrowser.Document.GetHtmlElementById(ToolTipId);

            if (tooltip != null)
            {
                geckoWebBrowser.Document.Body.RemoveChild(tooltip);
            }
        }

        #region Private implementation

        /// <summary>
        /// Returns the existing tooltip div or creates, tags and appends a new one, so the document
        /// holds at most one element with this id from this code.
        /// </summary>
        private static GeckoHtmlElement GetToolTipElement(GeckoWebBrowser browser)
        {
            var toolTipCandidate = browser.Document.GetHtmlElementById(ToolTipId);

            if (toolTipCandidate == null)
            {
                toolTipCandidate = browser.Document.CreateHtmlElement("div");

                toolTipCandidate.SetAttribute("id", ToolTipId);

                browser.Document.Body.AppendChild(toolTipCandidate);
            }

            return toolTipCandidate;
        }

        /// <summary>
        /// Only the first child node is overwritten, and its TextContent is replaced. A new text
        /// node is created only when the div is empty. The text goes in as a text node, so markup
        /// in it is shown literally rather than parsed.
        /// </summary>
        private static void SetTextContent(GeckoWebBrowser browser, GeckoHtmlElement element, string text)
        {
            GeckoNode textNode = element.FirstChild;

            if (textNode != null)
            {
                textNode.TextContent = text;
            }
            else
            {
                var textContent = browser.Document.CreateTextNode(text);

                element.AppendChild(textContent);
            }
        }

        private static void SetElementAttributes(GeckoWebBrowser browser,
                                                GeckoHtmlElement element,
                                                Font font,
                                                bool rtl,
                                                Point toolTipPos)
        {
            var style = element.Style;

            // Adding the window scroll offset turns a point measured in the visible area into
            // document coordinates for the absolute position. For example, X 100 with ScrollX 40
            // gives a Left of 140px.
            style.SetPropertyValue("Left", (toolTipPos.X + browser.Window.ScrollX) + "px");
            style.SetPropertyValue("Top", (toolTipPos.Y + browser.Window.ScrollY) + "px");
            style.SetPropertyValue("visibility", "visible");
            style.SetPropertyValue("position", "absolute");
            style.SetPropertyValue("color", "rgb(0, 0, 0)");
            style.SetPropertyValue("background", "rgb(255, 255, 255)");
            style.SetPropertyValue("box-shadow", "rgb(0, 0, 0) -0px 0px 4px 0px");
            style.SetPropertyValue("padding", "2px");
            style.SetPropertyValue("opacity", "1.0");
            style.SetPropertyValue("max-width", "300px");
            // The rtl flag only switches the CSS direction; position and size do not depend on it.
            style.SetPropertyValue("direction", rtl ? "rtl" : "ltr");
            style.SetPropertyValue("font-family", font.Name);
            // Size comes from Font.SizeInPoints with a "pt" suffix, so a 9-point font gives "9pt".
            style.SetPropertyValue("font-size", string.Format("{0}pt", font.SizeInPoints));
        }

        #endregion
    }
}
