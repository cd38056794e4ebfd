/*
 * Pairs a message with the XML node it concerns and builds, on first request, a slash-separated
 * path to that node.
 */
using System;
using System.Text;
using System.Xml.XPath;

namespace Utilities
{
    public class ValidationError
    {
        public readonly string Message;
        public readonly XPathNavigator Node;

        public ValidationError(string message, XPathNavigator node)
        {
            this.Message = message;
            this.Node = node;
        }

        string xpath;
        public string XPath
        {
            get
            {
                // The path is built once and cached; with no node it stays null.
                if (xpath != null || Node == null)
                    return xpath;

                // A copy of the navigator is moved up the tree, so Node still points at
                // the failing node.
                XPathNavigator xpn = Node.Clone();
                var xp = new StringBuilder();
                // Climbs to the root, prepending "/name" for elements and "/@name" for attributes
                // and skipping other node types, so attribute id on item under root gives
                // "/root/item/@id". Paths carry no position indexes, so same-named siblings share
                // a path.
                do
                {
                    switch (xpn.NodeType)
                    {
                        case XPathNodeType.Attribute:
                            xp.Insert(0, "/@" + xpn.LocalName);
                            break;
                        case XPathNodeType.Element:
                            xp.Insert(0, "/" + xpn.LocalName);
                            break;
                    }
                }
                while (xpn.MoveToParent());
                xpath = xp.ToString();
                return xpath;
            }
        }
    }
}
