/*
 * Walks a Gecko DOM held by a FirefoxHtmlEditor through the IMarkupPointer interface, stepping
 * over start tags, end tags, empty elements, comments and text while keeping a document-wide
 * character offset. The position lives in a MarkupPointerLocation that holds the item on each side
 * of the pointer, the offset inside a left text node and a Heading. Under that Heading, EnterScope
 * and ExitScope are read relative to the direction of travel, and they are flipped whenever the
 * heading turns. SetLocation, SetCharacterOffset and MoveAdjacentToElement build a location,
 * mostly from its left side with AutoCalculateRightNode deriving the right; Left and Right then
 * report or read the neighbouring item and, when told to move, call UpdatePosition to shift both
 * sides by one. CachedGeckoNode wraps nodes so their relatives are read from the DOM once per
 * wrapper, and Clone, MoveToPointer and IsLeftOf copy or compare locations across pointers.
 */
using System;
using System.Windows.Forms;
using quavitra;
using Gecko;
using Adaptor.GeckoExtenstions;

namespace Adaptor
{
    /// <summary>
    /// Holds one position as a MarkupPointerLocation in m_location; moves replace or update that
    /// object, and Clone and MoveToPointer copy it rather than share it between adaptors.
    /// </summary>
    public sealed class MarkupPointerAdaptor : IMarkupPointer, ICloneable
    {
        /// <summary>
        /// Editor that supplies the document, its body, offset lookups and measuring; it is also
        /// handed to the element and comment adaptors this pointer creates.
        /// </summary>
        private readonly FirefoxHtmlEditor m_FirefoxHtmlEditor;
        /// <summary>
        /// Current position; null in a newly constructed adaptor until SetLocation,
        /// SetCharacterOffset, MoveAdjacentToElement or MoveToPointer has run, and Left, Right and
        /// the other readers expect it to be set.
        /// </summary>
        private MarkupPointerLocation m_location;

        /// <summary>
        /// Wraps a GeckoNode and remembers each relative and the text content after the first read,
        /// so repeated steps over the same wrapper don't query the DOM again. A has-flag marks each
        /// cached value, so a null answer is remembered too. Values stay as first read, so DOM
        /// changes made afterwards are not seen through an existing wrapper.
        /// </summary>
        internal class CachedGeckoNode
        {
            /// <summary>
            /// Wrapped node; it may be null, because the implicit conversion wraps whatever
            /// GeckoNode it is given, including a missing parent element.
            /// </summary>
            private readonly GeckoNode m_node;

            private bool m_hasFirstChild;
            private GeckoNode m_firstChild;
            private bool m_hasLastChild;
            private GeckoNode m_lastChild;
            private bool m_hasNextSibling;
            private GeckoNode m_nextSibling;
            private bool m_hasPreviousSibling;
            private GeckoNode m_prevousSibling;
            private bool m_hasParentElement;
            private GeckoHtmlElement m_parentElement;
            private bool m_hasParentNode;
            private GeckoNode m_parentNode;
            private bool m_hasTextContent;
            private string m_textContent;

            public CachedGeckoNode(GeckoNode node)
            {
                m_node = node;
            }

            /// <summary>
            /// Compares the wrapped node with a GeckoNode; an object of any other type, including
            /// another CachedGeckoNode passed as object, gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (!(obj is GeckoNode))
                {
                    return false;
                }
                return m_node.Equals(obj);
            }

            /// <summary>
            /// Compares wrapped nodes; a CachedGeckoNode argument reaches this overload through the
            /// implicit conversion to its node.
            /// </summary>
            public bool Equals(GeckoNode node)
            {
                if (node == null)
                {
                    return false;
                }
                return m_node.Equals(node);
            }

            /// <summary>
            /// Hashes the wrapped node, matching Equals so that a wrapper and its node hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return m_node.GetHashCode();
            }

            /// <summary>
            /// Creates a fresh wrapper on every conversion, so caching lasts only as long as that
            /// wrapper is kept, for example inside a GeckoNodeAndScope.
            /// </summary>
            public static implicit operator CachedGeckoNode(GeckoNode node)
            {
                return new CachedGeckoNode(node);
            }

            /// <summary>
            /// Unwraps to the node, letting a wrapper go wherever a GeckoNode is expected, as in
            /// the calls to CalculateNextLeftNode and GetHtmlElement.
            /// </summary>
            public static implicit operator GeckoNode(CachedGeckoNode cacheNode)
            {
                return cacheNode.Node;
            }

            public GeckoNode Node
            {
                get
                {
                    return m_node;
                }
            }

            /// <summary>
            /// The first read asks the DOM and sets the flag; later reads return the stored value
            /// even when it is null. LastChild, NextSibling, PreviousSibling and TextContent follow
            /// the same pattern.
            /// </summary>
            public GeckoNode FirstChild
            {
                get
                {
                    if (m_hasFirstChild)
                    {
                        return m_firstChild;
                    }
                    m_hasFirstChild = true;
                    return m_firstChild = m_node.FirstChild;
                }
            }

            public GeckoNode LastChild
            {
                get
                {
                    if (m_hasLastChild)
                    {
                        return m_lastChild;
                    }
                    m_hasLastChild = true;
                    return m_lastChild = m_node.LastChild;
                }
            }

            public GeckoNode NextSibling
            {
                get
                {
                    if (m_hasNextSibling)
                    {
                        return m_nextSibling;
                    }
                    m_hasNextSibling = true;
                    return m_nextSibling = m_node.NextSibling;
                }
            }

            public GeckoNode PreviousSibling
            {
                get
                {
                    if (m_hasPreviousSibling)
                    {
                        return m_prevousSibling;
                    }
                    m_hasPreviousSibling = true;
                    return m_prevousSibling = m_node.PreviousSibling;
                }
            }

            /// <summary>
            /// Parent as an HTML element; the walks step out to it when a node's siblings have run
            /// out.
            /// </summary>
            public GeckoHtmlElement ParentElement
            {
                get
                {
                    if (m_hasParentElement)
                    {
                        return m_parentElement;
                    }
                    if (m_hasParentNode)
                    {
                        return m_parentElement = (GeckoHtmlElement)m_parentNode;
                    }
                    m_hasParentElement = true;
                    return m_parentElement = m_node.ParentElement;
                }
            }

            /// <summary>
            /// Answers from a cached non-null ParentElement when there is one, since that element
            /// is the parent node; otherwise it reads the DOM.
            /// </summary>
            public GeckoNode ParentNode
            {
                get
                {
                    if (m_hasParentNode)
                    {
                        return m_parentNode;
                    }
                    if (m_hasParentElement && m_parentElement != null)
                    {
                        return m_parentNode = m_parentElement;
                    }
                    return m_parentNode = m_node.ParentNode;
                }
            }

            public string TextContent
            {
                get
                {
                    if (m_hasTextContent)
                    {
                        return m_textContent;
                    }
                    m_hasTextContent = true;
                    return m_textContent = m_node.TextContent;
                }
            }

            /// <summary>
            /// Not cached; read from the node on each call.
            /// </summary>
            public NodeType Type
            {
                get
                {
                    return m_node.NodeType;
                }
            }
        }

        /// <summary>
        /// Position between two adjacent markup items: LeftNode and RightNode hold each item with
        /// the scope it is met in, alongside the document-wide CharacterOffset and the offset
        /// inside a left text node. Enter and exit scopes are stored relative to Heading, and a
        /// heading change flips them so the position itself stays put.
        /// </summary>
        internal sealed class MarkupPointerLocation : ICloneable
        {
            /// <summary>
            /// A node and the scope in which a walk meets it. The default value has a null
            /// CachedNode, which AutoCalculateRightNode takes to mean that the right side is not
            /// yet known.
            /// </summary>
            internal struct GeckoNodeAndScope
            {
                public CachedGeckoNode CachedNode;
                public MARKUP_CONTEXT_TYPE Scope;
            }

   
            /// <summary>
            /// Characters of the left text node that lie before the pointer; when left and right
            /// are the same text node this splits it, e.g. 2 in "hi there" puts the pointer after
            /// "hi".
            /// </summary>
            private int m_leftNodeLocalOffset;
            /// <summary>
            /// Document-wide character position; moves change it by the distance passed, and
            /// IsLeftOf compares it before anything else.
            /// </summary>
            private int m_characterOffset;
            /// <summary>
            /// Direction of the last walk, which decides how the Enter and Exit scopes of both
            /// sides are read. It defaults to Right, the enum's first value.
            /// </summary>
            private Heading m_heading;

            /// <summary>
            /// The items left and right of the pointer; they are replaced whole, because
            /// GeckoNodeAndScope is a struct and its fields can't be set through the property.
            /// </summary>
            public GeckoNodeAndScope LeftNode { get; set; }
            
            public GeckoNodeAndScope RightNode { get; set; }

            /// <summary>
            /// Swaps EnterScope and ExitScope in place and returns true; any other scope is left as
            /// it is and false is returned, so callers rebuild a side only when it changed. It is
            /// used when the heading turns, and by SetLocation to turn a scope found by a left walk
            /// into right-heading terms.
            /// </summary>
            internal static bool FlipScope(ref MARKUP_CONTEXT_TYPE scope)
            {
                if (scope != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope && scope != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
                {
                    return false;
                }
                switch (scope)
                {
                    case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope: 
                        scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope;
                        break;
                    case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope:
                        scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;
                        break;
                }
                return true;
            }

            public Heading Heading
            {
                get { return m_heading; }
                set
                {
                    // Setting the same heading again does nothing; without this check a repeated
                    // assignment would flip the scopes back.
                    if (m_heading == value)
                    {
                        return;
                    }

                    m_heading = value;

                    // Both sides are flipped so the same position reads correctly in the new
                    // direction. For example, after </p> under Right heading, LeftNode is (p,
                    // ExitScope); under Left heading it becomes (p, EnterScope), the scope in
                    // which a left walk enters p.
                    MARKUP_CONTEXT_TYPE scope = this.LeftNode.Scope;
                    if (FlipScope(ref scope))
                    {
                        this.LeftNode = new GeckoNodeAndScope{CachedNode = this.LeftNode.CachedNode, Scope = scope};
                    }

                    scope = this.RightNode.Scope;
                    if (FlipScope(ref scope))
                    {
                        this.RightNode = new GeckoNodeAndScope { CachedNode = this.RightNode.CachedNode, Scope = scope };
                    }
                }
            }

            public int CharacterOffset
            {
                get
                {
                    return m_characterOffset;
                }
                set
                {

                    // Negative values throw, so a left move that would pass the start of the
                    // document fails here.
                    if (value < 0)
                    {
                        throw new ArgumentException("CharacterOffset < 0");
                    }
                    m_characterOffset = value;
                }
            }

            /// <summary>
            /// Same non-negative rule as CharacterOffset.
            /// </summary>
            public int LeftNodeLocalOffset
            {
                get { return m_leftNodeLocalOffset; }
                set
                {
                    if (value < 0)
                    {
                        throw new ArgumentException("LeftNodeLocalOffset < 0");
                    }
                    m_leftNodeLocalOffset = value;
                }
            }


            /// <summary>
            /// Applies one step of a walk. moveDistance is the characters passed (0 for tags, 1 for
            /// br, the read length for text), and newNode and newContext are the item the step
            /// reaches. The method adjusts CharacterOffset, works out the new left-text offset from
            /// the old sides, then shifts the sides by one. Heading must already be set for the
            /// walk, because it sets both the sign of the offset change and the direction of the
            /// shift.
            /// </summary>
            public void UpdatePosition(MARKUP_CONTEXT_TYPE newContext, GeckoNode newNode, int moveDistance)
            {
                // Example: offset 20 with 5 characters read rightwards gives 25; the same read
                // leftwards gives 15.
                if (this.Heading == Heading.Right)
                {
                    CharacterOffset += moveDistance;
                }
                else
                {
                    CharacterOffset -= moveDistance;
                }

                // Starts from the current local offset; each branch below adds to it, replaces it
                // or resets it to 0.
                int leftNodeLocalOffset = LeftNodeLocalOffset;


                //-------------------------------------On Right Heading!------------------------------------------------------
                if (this.Heading == Heading.Right)
                {
                    //Example we are in the text node "hi there" and LeftNodeLocalOffset = 0 pccht = -1
                    if (LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && !RightNode.CachedNode.Node.Equals(LeftNode.CachedNode.Node))
                    {
                        // Left and right are different text nodes, so the current offset belongs
                        // to the left one. The right node is read from its start, and the new
                        // offset is just moveDistance, e.g. reading 5 of "hi there" gives 5.
                        leftNodeLocalOffset = moveDistance;
                    }


                    //Example we are in the text node "hi there" and we have already read "hi" so LeftNodeLocalOffset = 2 pcch = 5
                    else if (newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && RightNode.CachedNode.Node.Equals(newNode))
                    {
                        // The pointer stays inside the same text node, so the offset grows, e.g. 2
                        // plus 3 gives 5, pointing after "hi th".
                        leftNodeLocalOffset += moveDistance;
                    }


                    //Example we are in the text node "hi there" and LeftNodeLocalOffset = 0 pcch = 5
                    else if (RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && newContext != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
                    {
                        // The text is read to its end and the walk moves on to a tag. The text
                        // becomes the left side, so the offset ends at its length, e.g. 0 plus 8
                        // for "hi there".
                        leftNodeLocalOffset += moveDistance;
                    }

                    //Example we are in the text node "hi there" moving onto next scope
                    else if (RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && !RightNode.CachedNode.Node.Equals(newNode) && newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
                    {
                        // The next item is another text node. The old right text becomes the left
                        // side, so its offset advances by the characters read and may not exceed
                        // that text's length.
                        leftNodeLocalOffset += moveDistance;
                        if (leftNodeLocalOffset > RightNode.CachedNode.TextContent.Length)
                        {
                            throw new ArgumentOutOfRangeException("leftNodeLocalOffset has been set to greater than node length!");
                        }
                    }

                    else if (RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
                    {
                        leftNodeLocalOffset = moveDistance;
                    }

                    else
                    {
                        // No text is on the right, so the pointer lands beside a tag and has no
                        // text offset.
                        leftNodeLocalOffset = 0;
                    }
                }



                //-------------------------------------On Left Heading!------------------------------------------------------

                else
                {
                    //Example we are in the text node "hi there" and LeftNodeLocalOffset = pcch = -1
                    if (newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && LeftNode.CachedNode.Node.Equals(newNode))
                    {
                        // Reading leftwards inside the same text node shrinks the offset, e.g. 7
                        // minus 3 gives 4.
                        leftNodeLocalOffset -= moveDistance;
                    }

                    //Example next node is a Text node different from current 
                    else if (newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && !newNode.Equals(LeftNode.CachedNode))
                    {
                        // Stepping left into another text node puts the pointer at that node's
                        // end, so the offset is its full length.
                        leftNodeLocalOffset = newNode.GetNodeLength();
                    }

                    else
                    {
                        // Moving left onto a tag, comment or empty element leaves no text offset.
                        leftNodeLocalOffset = 0;
                    }
                }

                // In a right walk, the old right item is now behind the pointer and the reached
                // item lies ahead; the left walk mirrors this, so a step shifts both sides by one
                // item.
                if (this.Heading == Heading.Right)
                {
                    LeftNode = RightNode;
                    this.RightNode = new GeckoNodeAndScope{CachedNode = newNode,Scope = newContext};
                    this.LeftNodeLocalOffset = leftNodeLocalOffset;
                }
                else
                {
                    this.RightNode = LeftNode;
                    this.LeftNode = new GeckoNodeAndScope{CachedNode = newNode,Scope = newContext};
                    LeftNodeLocalOffset = leftNodeLocalOffset;
                }
            }


            /// <summary>
            /// Maps a node to the scope it is met in. Text gives Text; comments, and elements that
            /// IsSingleElement reports, give NoScope because they have no inside; other elements
            /// take the scope the caller passes. Any other node type throws
            /// NotImplementedException.
            /// </summary>
            private static MARKUP_CONTEXT_TYPE GetScopeFromNode(GeckoNode node, MARKUP_CONTEXT_TYPE defaultScopeForElement)
            {
                if (node.NodeType == NodeType.Text)
                {
                    return MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
                }
                if (node.NodeType == NodeType.Comment)
                {
                    return MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;
                }
                if (node.NodeType == NodeType.Element && node.IsSingleElement())
                {
                    return MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;
                }
                if (node.NodeType == NodeType.Element)
                {
                    return defaultScopeForElement;
                }
                throw new NotImplementedException();
            }


            /// <summary>
            /// Finds the next item of a rightward walk. After leaving an item (Exit, NoScope or
            /// Text) the walk goes to the next sibling, or out through the parent's end tag when
            /// there is none. After entering an element it goes to the first child, or straight to
            /// the element's own end tag when it is empty. Any other scope, such as None, throws.
            /// </summary>
            public static GeckoNodeAndScope CalculateNextRightNode(GeckoNode currentNode, MARKUP_CONTEXT_TYPE currentScope)
            {
                if (currentNode == null)
                {
                    throw new ArgumentNullException("currentNode");
                }

                //if its next sibling
                if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ||
                    currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope ||
                    currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                    )
                {
                    // A sibling element is reached at its start tag, hence EnterScope as the
                    // default.
                    GeckoNode nextSibling = currentNode.NextSibling;
                    if (nextSibling != null)
                    {
                        return new GeckoNodeAndScope
                                   {
                                       CachedNode = nextSibling,
                                       Scope = GetScopeFromNode(nextSibling,MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
                                   };
                    }

                    // With no sibling left, the parent's end tag comes next. If there is no parent
                    // element, the wrapper holds null, which Right turns into a None scope at the
                    // end of the document.
                    return new GeckoNodeAndScope
                               {
                                   CachedNode = currentNode.ParentElement,
                                   Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                               };

                }
                if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
                {

                    if (currentNode.HasChildNodes)
                    {
                        var firstChild = currentNode.FirstChild;
                        return new GeckoNodeAndScope
                                   {
                                       CachedNode = firstChild,
                                       Scope = GetScopeFromNode(firstChild, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
                                   };
                    }
                    // An element with no children is entered and left in one step, so its own end
                    // tag follows its start tag, as in <p></p>.
                    return new GeckoNodeAndScope
                                {
                                    CachedNode = currentNode,
                                    Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                                };
                }
                throw new NotImplementedException();
            }

            /// <summary>
            /// Instance form for the current right side; it works only under Right heading, because
            /// the static walk expects right-relative scopes.
            /// </summary>
            public GeckoNodeAndScope CalculateNextRightNode()
            {
                if (this.Heading != Heading.Right)
                {
                    throw new NotImplementedException();
                }

                return CalculateNextRightNode(RightNode.CachedNode, RightNode.Scope);
            }

            public static GeckoNodeAndScope CalculateNextLeftNode(GeckoNodeAndScope nodeAndScope)
            {
                return CalculateNextLeftNode(nodeAndScope.CachedNode, nodeAndScope.Scope);
            }

            /// <summary>
            /// Mirror of CalculateNextRightNode for a left walk, with scopes read in left-heading
            /// terms. An element reached from the right is entered through its end tag, so a
            /// previous sibling element gets EnterScope. When the siblings run out, the walk leads
            /// to the parent with ExitScope, which is that parent's start tag seen from inside.
            /// </summary>
            public static GeckoNodeAndScope CalculateNextLeftNode(GeckoNode currentNode, MARKUP_CONTEXT_TYPE currentScope)
            {

                //if its next sibling
                if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ||
                    currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope ||
                    currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                    )
                {
                    GeckoNode previousSibling = currentNode.PreviousSibling;
                    if (previousSibling != null)
                    {
                        return new GeckoNodeAndScope
                        {
                            CachedNode = previousSibling,
                            Scope = GetScopeFromNode(previousSibling, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
                        };
                    }

                    return new GeckoNodeAndScope
                               {
                                   CachedNode = currentNode.ParentElement,
                                   Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                               };

                }
                if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
                {

                    // Entering from the end tag, the walk goes to the last child, or, for an empty
                    // element, straight to its start tag, stored as ExitScope.
                    if (currentNode.HasChildNodes)
                    {
                        var lastChild = currentNode.LastChild;
                        return new GeckoNodeAndScope
                        {
                            CachedNode = lastChild,
                            Scope = GetScopeFromNode(lastChild, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
                        };
                    }
                    return new GeckoNodeAndScope
                               {
                                CachedNode = currentNode,
                                Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                            };
                }
                throw new NotImplementedException();
            }

            /// <summary>
            /// Instance form for the current left side; it requires Left heading for the same
            /// reason that CalculateNextRightNode requires Right.
            /// </summary>
            public GeckoNodeAndScope CalculateNextLeftNode()
            {
                if (this.Heading != Heading.Left)
                {
                    throw new NotImplementedException();
                }
                return CalculateNextLeftNode(LeftNode.CachedNode, LeftNode.Scope);
            }

            /// <summary>
            /// Fills in the right side from the left side, for a location built under Right
            /// heading. If the left side is text with characters still to its right, both sides are
            /// the same text node; otherwise the right side is the next item of a right walk. It
            /// returns this so that it can follow an object initializer.
            /// </summary>
            internal MarkupPointerLocation AutoCalculateRightNode()
            {
                // A default GeckoNodeAndScope has a null CachedNode, which is how an unset right
                // side is recognised.
                if (this.RightNode.CachedNode != null)
                {
                    throw new ApplicationException("Programmer Error AutoCalculateRightNode should only be used to calculate an undefined initial RightNode");
                }

                // Example: with "hi there" on the left and offset 8, the text is finished and the
                // next item follows; with offset 2 the pointer stays inside it.
                if (LeftNode.Scope != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text || LeftNode.CachedNode.TextContent.Length == LeftNodeLocalOffset)
                {
                    this.RightNode = CalculateNextRightNode(LeftNode.CachedNode, LeftNode.Scope);
                }
                else
                {
                    this.RightNode = new GeckoNodeAndScope { CachedNode = LeftNode.CachedNode, Scope = LeftNode.Scope };
                }
                return this;
            }

            /// <summary>
            /// Copies the position into a new location. Heading is assigned before the two sides,
            /// so any flip it triggers acts on the still-default sides and the copied scopes arrive
            /// unchanged. Cached node wrappers are shared by reference with the source.
            /// </summary>
            public object Clone()
            {
                return new MarkupPointerLocation
                            {
                                CharacterOffset = this.CharacterOffset,
                                Heading = this.Heading,
                                LeftNode = this.LeftNode,
                                RightNode = this.RightNode,
                                LeftNodeLocalOffset = this.LeftNodeLocalOffset
                            };
            }
        }

        /// <summary>
        /// Direction in which a location reads its scopes; Right is the default value.
        /// </summary>
        internal enum Heading { Right, Left }

        public MarkupPointerAdaptor(FirefoxHtmlEditor adaptor)
        {
            m_FirefoxHtmlEditor = adaptor;
        }

        /// <summary>
        /// Copies value's characters into the caller's buffer that starts at charArray, while fixed
        /// pins it. The buffer must hold at least value.Length characters, and no terminator is
        /// added.
        /// </summary>
        internal static unsafe void UnsafeWriteCharPtr(ref char charArray, string value)
        {
            fixed (char* ptr = &charArray)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    ptr[i] = value[i];
                }
            }
        }

        /// <summary>
        /// Builds a location from a range end. The left node and its end-tag flag set the left
        /// side's scope, the range's local text offset becomes the left offset, and
        /// AutoCalculateRightNode supplies the right side; every branch uses Right heading.
        /// </summary>
        internal void SetLocation(int offset, HtmlRangeObjectAdaptor.RangePointer rangePointer)
        {
            // No left node means the start of the document: only offset 0 is accepted, and the
            // pointer is put just inside the body's start tag.
            if (rangePointer.LeftNode == null)
            {
                if (offset != 0)
                {
                    throw new ArgumentException("rangePointer");
                }
                m_location = new MarkupPointerLocation
                                {
                                    CharacterOffset = offset,
                                    LeftNode = new MarkupPointerLocation.GeckoNodeAndScope
                                                   {
                                                       CachedNode = m_FirefoxHtmlEditor.Document.Body,
                                                       Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope
                                                   },
                                    LeftNodeLocalOffset = 0,
                                    Heading = Heading.Right
                                }.AutoCalculateRightNode();
                return;
            }

            MarkupPointerLocation.GeckoNodeAndScope leftNode;
            GeckoNode node;
            int localTextOffset;

            // The range points after an end tag, so the left side is that element, left through
            // its end tag, with no text offset.
            if (rangePointer.LeftNodeIsAnEndTag)
            {
                if (rangePointer.LeftNode.NodeType != NodeType.Element)
                {
                    throw new ArgumentException("node is not Element");
                }
                leftNode = new MarkupPointerLocation.GeckoNodeAndScope { CachedNode = rangePointer.LeftNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
                
                m_location = new MarkupPointerLocation
                {
                    CharacterOffset = offset,
                    LeftNode = leftNode,
                    LeftNodeLocalOffset = 0,
                    Heading = Heading.Right
                }.AutoCalculateRightNode();
                return;
            }

            node = rangePointer.LeftNode;
            localTextOffset = rangePointer.LocalTextOffset;
            MARKUP_CONTEXT_TYPE scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;

            switch (rangePointer.LeftNode.NodeType)
            {
                    case NodeType.Text:
                    scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;

                    //If we on a text node and at the start then we are on the previous node
                    if (localTextOffset == 0)
                    {
                        // Offset 0 in a text node means none of its characters is behind the
                        // pointer, so the left side is whatever precedes the text.
                        // CalculateNextLeftNode returns it in left-heading terms, and the flip
                        // below turns an Enter or Exit scope into right-heading form; a previous
                        // sibling element reached as EnterScope becomes ExitScope, after its end
                        // tag.
                        var calculateNextLeftNode = MarkupPointerLocation.CalculateNextLeftNode(rangePointer.LeftNode,
                                                                                                scope);
                        node = calculateNextLeftNode.CachedNode;
                        scope = calculateNextLeftNode.Scope;
                        MarkupPointerLocation.FlipScope(ref scope);
                        // A text node on the left is passed whole, so the pointer is at its end.
                        if (scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
                            localTextOffset = node.GetNodeLength();
                    }
                    break;

                // For an element, the range's local offset picks the side of the tag: 0 means just
                // after its start tag, and any other value means just after its end tag, where the
                // text offset is reset to 0. Empty elements have no inside and take NoScope.
                case NodeType.Element:
                    if (rangePointer.LeftNode.IsSingleElement())
                    {
                        scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;
                    }
                    else if (localTextOffset == 0)
                    {
                        scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope;
                    }
                    else
                    {
                        scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;
                        localTextOffset = 0;
                    }
                    break;
            }

            // The inner block only groups the assignments. Heading is set after the sides here,
            // but since Right is already the default value, no flip happens.
            MarkupPointerLocation markupPointerLocation = new MarkupPointerLocation { CharacterOffset = offset };
            {
                leftNode = new MarkupPointerLocation.GeckoNodeAndScope
                           {
                               CachedNode = node,
                               Scope = scope
                           };
                markupPointerLocation.LeftNode = leftNode;
                markupPointerLocation.LeftNodeLocalOffset = localTextOffset;
                markupPointerLocation.Heading = Heading.Right;
                m_location = markupPointerLocation.AutoCalculateRightNode();
            }
        }

        /// <summary>
        /// Builds a location from a document offset and the node found to contain it. Text gives a
        /// Text left side. For an element, an offset equal to the node's StartOffset means just
        /// after its start tag and any other offset means after its end tag, while empty elements
        /// take NoScope. A node of any other type keeps NoScope.
        /// </summary>
        internal void SetCharacterOffset(int offset, GeckoNodeInfo nodeInfo)
        {
            MARKUP_CONTEXT_TYPE scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;

            if (nodeInfo.Node.NodeType == NodeType.Text)
            {
                scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
            }
         
            if (nodeInfo.Node.NodeType == NodeType.Element)
            {
                if (nodeInfo.Node.IsSingleElement())
                {
                    scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;
                }
                else if (offset == nodeInfo.StartOffset)
                {
                    scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope;
                }
                else
                {
                    scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;
                }
            }

            // The offset local to the node is the global offset minus the node's start. For
            // example, global offset 12 in a node starting at 10 gives 2. Element positions
            // carry no local text offset, so the end of a container element gives 0.
            int localOffset = scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ? 0 : offset - nodeInfo.StartOffset;

            m_location = new MarkupPointerLocation
                             {
                                 CharacterOffset = offset,
                                 LeftNode = new MarkupPointerLocation.GeckoNodeAndScope{CachedNode = nodeInfo.Node, Scope = scope},
                                 LeftNodeLocalOffset = localOffset,
                                 Heading = Heading.Right
                             }.AutoCalculateRightNode();
        }


        /// <summary>
        /// Looks up the node that holds the offset through the editor, then positions the pointer
        /// as the overload above does.
        /// </summary>
        internal void SetCharacterOffset(int offset)
        {
            GeckoNodeInfo nodeInfo = m_FirefoxHtmlEditor.FindNodeThatContainsOffset(offset);
            SetCharacterOffset(offset,nodeInfo);
        }

        /// <summary>
        /// Document-wide character offset of the pointer.
        /// </summary>
        internal int GetCharaterOffset()
        {
            return m_location.CharacterOffset;
        }

        /// <summary>
        /// Turns the item a step passes into the element the caller gets back. Text and None give
        /// null, and entering or leaving a scope gives the element. NoScope gives a comment adaptor
        /// for a comment and an element adaptor otherwise. Every non-comment case that returns an
        /// adaptor casts the node to GeckoHtmlElement.
        /// </summary>
        private IHTMLElement GetHtmlElement(MARKUP_CONTEXT_TYPE newContext, GeckoNode movedPastNode)
        {
            switch (newContext)
            {
                case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None:
                case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text:
                    return null;
                case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope:
                case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope:
                    return HTMLElementAdaptor.CreateElementAdaptor(m_FirefoxHtmlEditor, (GeckoHtmlElement)movedPastNode)
                           ;
                case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope:
                    if (movedPastNode is GeckoComment)
                    {
                        return new HTMLCommentAdaptor(m_FirefoxHtmlEditor, (GeckoComment)movedPastNode);
                    }
                    return HTMLElementAdaptor.CreateElementAdaptor(m_FirefoxHtmlEditor, (GeckoHtmlElement)movedPastNode);

                default:
                    return HTMLElementAdaptor.CreateElementAdaptor(m_FirefoxHtmlEditor, (GeckoHtmlElement)movedPastNode);
            }
        }
      
        /// <summary>
        /// Raw nodes on each side and the left text offset, exposed to other adaptors in the
        /// assembly.
        /// </summary>
        internal GeckoNode LeftNode
        {
            get
            {
                return m_location.LeftNode.CachedNode.Node;
            }
        }

        internal GeckoNode RightNode
        {
            get
            {
                return m_location.RightNode.CachedNode.Node;
            }
        }

        internal int CurrentNodeLocalOffset
        {
            get
            {
                return m_location.LeftNodeLocalOffset;
            }
        }

        /// <summary>
        /// Converts the position to a RangePointer. The end-tag flags take Heading into account,
        /// because the same tag is stored as ExitScope under Right heading and as EnterScope under
        /// Left heading, so a pointer after &lt;/p&gt; gives LeftNodeIsAnEndTag true either way.
        /// LocalTextOffset carries the left text offset unchanged.
        /// </summary>
        internal HtmlRangeObjectAdaptor.RangePointer GetRangeDefinition()
        {
            return new HtmlRangeObjectAdaptor.RangePointer
                       {
                           LeftNode = m_location.LeftNode.CachedNode,
                        LeftNodeIsAnEndTag =
                               (m_location.Heading == Heading.Right && m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope)
                            || (m_location.Heading == Heading.Left && m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope),
                           RightNode = m_location.RightNode.CachedNode,
                        RightNodeIsAndEndTag =
                               (m_location.Heading == Heading.Right && m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope)
                            || (m_location.Heading == Heading.Left && m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope),
                           LocalTextOffset = m_location.LeftNodeLocalOffset
                       };
        }

        internal Heading CurrentHeading
        {
            get
            {
                return m_location.Heading;
            }
        }

        /// <summary>
        /// Reads up to pcch characters from the left text node, backwards from LeftNodeLocalOffset.
        /// It returns the item the pointer reaches and, through the out parameters, the characters
        /// read in document order and how many were passed. When the read consumes every character
        /// before the offset, the next item is the one before the text node.
        /// </summary>
        private MarkupPointerLocation.GeckoNodeAndScope LeftReadText(int pcch, out string chars, out int moveDistance)
        {
            MarkupPointerLocation.GeckoNodeAndScope nodeAndScope;

            // moveLeft is the smaller of pcch and the offset, so a read never passes the start of
            // the node.
            int moveLeft = pcch > m_location.LeftNodeLocalOffset
                               ? m_location.LeftNodeLocalOffset
                               : pcch;

            // Example with "hi there" and offset 5: pcch 5, pcch 10, or Int32.MaxValue for a
            // read-all all take this branch, with moveDistance 5 and chars "hi th".
            if (moveLeft >= m_location.LeftNodeLocalOffset)
            {
                nodeAndScope = m_location.CalculateNextLeftNode();
                moveDistance = m_location.LeftNodeLocalOffset;

                chars = m_location.LeftNode.CachedNode.TextContent.Substring(0, moveDistance);
            }
            else // moveLeft < m_location.LeftNodeLocalOffset
            {
                // Example: offset 5 and pcch 3 read Substring(2, 3), which is " th"; the pointer
                // stays in the node, and UpdatePosition later lowers the offset to 2.
                moveDistance = moveLeft;

                chars = m_location.LeftNode.CachedNode.TextContent.Substring(m_location.LeftNodeLocalOffset - moveDistance, moveDistance);

                nodeAndScope = new MarkupPointerLocation.GeckoNodeAndScope{CachedNode = m_location.LeftNode.CachedNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text};
          
            }
            return nodeAndScope;
        }

        /// <summary>
        /// Reads up to pcch characters from the right text node, starting after those already
        /// behind the pointer. The out parameters and the returned item mean the same as in
        /// LeftReadText, but the characters run from the pointer forwards.
        /// </summary>
        private MarkupPointerLocation.GeckoNodeAndScope RightReadText(int pcch, out int moveDistance, out string chars)
        {
            MarkupPointerLocation.GeckoNodeAndScope nodeAndScope;
            // When left and right are the same text node, the left offset is also where the unread
            // part of the right one starts.
            int moveLeft = m_location.LeftNodeLocalOffset;
            var text = m_location.RightNode.CachedNode.TextContent;

            // Left and right are different text nodes, so the offset counts characters of the left
            // one and the read starts at the right node's first character.
            if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                && m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                && !m_location.LeftNode.CachedNode.Equals(m_location.RightNode.CachedNode))
            {
                moveLeft = 0;
            }
        

            int textLength = text.Length;
            // moveRight is the smaller of pcch and the unread length. Example with "hi there" and
            // offset 2: 6 characters remain, so pcch 3 reads " th" and stays in the node, while
            // pcch 6 or more reads " there" and moves on to the next item.
            int moveRight = pcch > textLength - moveLeft
                                ? textLength - moveLeft
                                : pcch;
            if (moveRight >= textLength - moveLeft)
            {
                nodeAndScope = m_location.CalculateNextRightNode();
                moveDistance = textLength - moveLeft;

                // A Substring failure is rethrown with the text and both arguments, which shows
                // which node and offset were out of step.
                try
                {
                    chars = text.Substring(moveLeft, moveDistance);
                }
                catch (ArgumentOutOfRangeException e)
                {
                    throw new ApplicationException(
                        string.Format("call to Substring (A) throw ArgumentOutOfRangeException text = {0} args = {1} {2}",
                        text, moveLeft, moveDistance),e);
                }
             
            }
            else // moveRight < textLength - moveLeft
            {
                moveDistance = moveRight;
                try
                {
                    chars = text.Substring(moveLeft, moveDistance);
                }
                catch (ArgumentOutOfRangeException e)
                {
                    throw new ApplicationException(
                        string.Format("call to Substring (B) throw ArgumentOutOfRangeException text = {0} args = {1} {2}",
                        text, moveLeft, moveDistance), e);
                }
                // On a partial read, the pointer stays inside the same text node.
                nodeAndScope = new MarkupPointerLocation.GeckoNodeAndScope{CachedNode = m_location.RightNode.CachedNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text};
            }
            return nodeAndScope;
        }

        #region IMarkupPointer Members

        /// <summary>
        /// Returns a new MarkupServicesAdaptor over the same editor as the owning document, with
        /// result 0.
        /// </summary>
        public int OwningDoc(out IHTMLDocument2 ppDoc)
        {
            ppDoc = new MarkupServicesAdaptor(m_FirefoxHtmlEditor);
            return 0;
        }

        public int Gravity(out int pGravity)
        {
            throw new NotImplementedException();
        }

        public int SetGravity(int gravity)
        {
            throw new NotImplementedException();
        }

        public int Cling(out bool pfCling)
        {
            throw new NotImplementedException();
        }

        public int SetCling(bool fCLing)
        {
            throw new NotImplementedException();
        }

        public int Unposition()
        {
            throw new NotImplementedException();
        }

        public int IsPositioned(out bool pfPositioned)
        {
            throw new NotImplementedException();
        }

        public int GetContainer(out IMarkupContainer ppContainer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Places the pointer at one of four places around an element. The element's document
        /// offset comes from its adaptor's cache or is measured from the start of the body, and the
        /// two end-tag positions add the element's node length to it.
        /// </summary>
        public int MoveAdjacentToElement(IHTMLElement pElement, int eAdj)
        {
            if (pElement == null)
            {
                throw new ArgumentException("pElement");
            }

            // Only the adjacency values 0 to 3 are accepted; a null element or any other value
            // throws ArgumentException.
            if (eAdj < 0 || eAdj > 3)
            {
                throw new ArgumentException("eAdj");
            }

            // A comment (HTMLCommentAdaptor) stands as an element too, as in the IE model (walks meet it
            // as NoScope): the pointer goes beside it, and only an element caches its position.
            var element = pElement as HTMLElementAdaptor;
            GeckoNode wrappedNode = ((HTMLDOMNodeAdaptor)pElement).m_wrappedNode;
            // Only element adaptors carry a cached position, so a comment is measured on every
            // call.
            int? characterPosition = element == null ? null : element.CachedCharacterPostion;

            if (characterPosition == null)
            {
                // Measured once per element adaptor and stored back, so later moves beside the
                // same element skip the measurement.
                characterPosition = m_FirefoxHtmlEditor.Measure(m_FirefoxHtmlEditor.Document.Body, 0, wrappedNode, 0);
                if (element != null)
                    element.CachedCharacterPostion = characterPosition;
            }

            if (element == null)
            {
                // A comment has no inside: its begin and its end are one place, before it or after it.
                var comment = new MarkupPointerLocation.GeckoNodeAndScope
                               {
                                   CachedNode = wrappedNode,
                                   Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope
                               };
                // Values 1 and 3 put the pointer after the comment under the default Right
                // heading; 0 and 2 put it before the comment under Left heading, with the comment
                // on the right. Both use the measured position unchanged.
                if (eAdj == 1 || eAdj == 3)
                {
                    m_location = new MarkupPointerLocation { CharacterOffset = characterPosition.Value, LeftNode = comment, LeftNodeLocalOffset = 0 }
                        .AutoCalculateRightNode();
                    return 0;
                }
                // The item before the comment is found with a left walk and kept in left-heading
                // terms; a text node there puts the offset at its end.
                var before = MarkupPointerLocation.CalculateNextLeftNode(comment);
                m_location = new MarkupPointerLocation
                                {
                                    CharacterOffset = characterPosition.Value,
                                    Heading = Heading.Left,
                                    LeftNode = before,
                                    RightNode = comment,
                                    LeftNodeLocalOffset = before.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text ? before.CachedNode.Node.GetNodeLength() : 0
                                };
                return 0;
            }

            // Example: an element measured at 40 with length 12 gives 40 for its start-tag
            // positions and 52 for its end-tag positions.
            var nodeLength = wrappedNode.GetNodeLength();

            

            if(eAdj == 0) //ADJACENT_ELEMENT_BEGIN_BEFORE_TAG (0) - Adjacent to element by moving to the beginning tag, before it.
            {

                

                // ExitScope under Left heading is the element's start tag, so the element sits
                // right of the pointer, and a left walk from it gives the item before.
                var node = new MarkupPointerLocation.GeckoNodeAndScope
                               {
                                   CachedNode = wrappedNode,
                                   Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                               };
                var leftNode = MarkupPointerLocation.CalculateNextLeftNode(node);
                // Heading is assigned before the sides, so the left-heading scopes given here are
                // stored as they are.
                m_location = new MarkupPointerLocation
                                {
                                    CharacterOffset = characterPosition.Value, //where element starts
                                    Heading = Heading.Left,
                                    LeftNode = leftNode,
                                    RightNode = node,
                                    LeftNodeLocalOffset = leftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text ?
                                                                            leftNode.CachedNode.Node.GetNodeLength() :
                                                                            0
                                };
            }
            else if (eAdj == 1) //ADJACENT_ELEMENT_BEGIN_AFTER_TAG (1) - Same as ADJACENT_ELEMENT_BEGIN_IN
            {
                //Adjacent to element by moving to the beginning tag, after it.
                var leftNode = new MarkupPointerLocation.GeckoNodeAndScope
                               {
                                   CachedNode = wrappedNode, //where element starts
                                   Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope
                               };

                // Just after the start tag, the right side becomes the first child or, for an
                // empty element, its own end tag.
                m_location = new MarkupPointerLocation
                                 {
                                     CharacterOffset = characterPosition.Value,
                                     LeftNode = leftNode,
                                     LeftNodeLocalOffset = 0,
                                     Heading = Heading.Right
                                 }.AutoCalculateRightNode();
            }
            else if (eAdj == 2) //ADJACENT_ELEMENT_END_BEFORE_TAG  (2) - Adjacent to element by moving to the ending tag, before it. 
            {
                // In right-heading terms this is the element's end tag; Heading stays at its
                // default Right, and the offset is the element's end.
                var rightNode = new MarkupPointerLocation.GeckoNodeAndScope
                               {
                                   CachedNode = wrappedNode,
                                   Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                               };

                var leftNode = MarkupPointerLocation.CalculateNextLeftNode(rightNode);
                m_location = new MarkupPointerLocation{CharacterOffset = characterPosition.Value + nodeLength,
                    LeftNode = leftNode,
                    RightNode = rightNode,
                    LeftNodeLocalOffset = 0
                };

            }
            else if (eAdj == 3)//ADJACENT_ELEMENT_END_AFTER_TAG (3) -  Adjacent to element by moving to the ending tag, after it.  
            {
                // After the end tag, AutoCalculateRightNode finds the next sibling or the parent's
                // end tag.
                var leftNode = new MarkupPointerLocation.GeckoNodeAndScope
                               {
                                   CachedNode = wrappedNode,
                                   Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                               };
                m_location = new MarkupPointerLocation
                                 {
                                     CharacterOffset = characterPosition.Value + nodeLength,
                                     LeftNodeLocalOffset = 0,
                                     LeftNode = leftNode
                                 }.AutoCalculateRightNode();
            }
            return 0;
        }

        /// <summary>
        /// Copies the other pointer's location, so later moves of either pointer don't affect the
        /// other; pPointer must be a MarkupPointerAdaptor or the cast throws.
        /// </summary>
        public int MoveToPointer(IMarkupPointer pPointer)
        {
            var clonedFirefoxPointer = (MarkupPointerAdaptor) pPointer;
            m_location = (MarkupPointerLocation) clonedFirefoxPointer.m_location.Clone();
            return 0;
        }

        public int MoveToContainer(IMarkupContainer pContainer, bool fAtStart)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Looks at the item left of the pointer and, with fMove, steps over it. pContext receives
        /// the item's scope, ppElement its element (null for text) and pcch the number of
        /// characters read; a pcch of -1 asks for the whole text run without copying it into
        /// pchText. Every path that does not throw returns 0.
        /// </summary>
        public int Left(bool fMove, ref MARKUP_CONTEXT_TYPE pContext, ref IHTMLElement ppElement, ref int pcch, ref char pchText)
        {
            bool readAllText = pcch == -1;

            ppElement = null;
            // Switching to Left heading first flips the stored scopes, so the checks and walks
            // below read them in left-heading terms. The heading stays Left even when fMove is
            // false.
            m_location.Heading = Heading.Left;


            if (m_location.LeftNode.CachedNode.Node == null)
            {
                throw new ApplicationException("m_currentNode == null");
            }

            // Nothing lies to the left when the right side is empty or is the body's start tag,
            // which Left heading stores as ExitScope; pContext becomes None and nothing moves.
            if (m_location.RightNode.CachedNode.Node == null ||
                (m_location.RightNode.CachedNode.Equals(m_FirefoxHtmlEditor.Document.Body) && m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope))
            {
                pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
                return 0;
            }

            if (readAllText)
            {
                // A read-all becomes an unlimited count, and LeftReadText then stops at the node
                // boundary.
                pcch = Int32.MaxValue;
            }

            string chars = string.Empty;
            int moveDistance = 0;

            MarkupPointerLocation.GeckoNodeAndScope nodeAndScope;
            // Text on the left is read in part or in full; any other item is stepped over whole,
            // and its scope is reported as it was before the step.
            if (m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
            {
                pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
                nodeAndScope = LeftReadText(pcch, out chars, out moveDistance);
            }
            else if (m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope && m_location.LeftNode.CachedNode.Node.IsBr())
            {
                nodeAndScope = m_location.CalculateNextLeftNode();
                pContext = m_location.LeftNode.Scope;
                // A br counts as one character of document offset even though no characters are
                // returned.
                moveDistance = 1;
            }
            else
            {
                nodeAndScope = m_location.CalculateNextLeftNode();
                pContext = m_location.LeftNode.Scope;
            }

            // Tags, br and comments report 0 characters.
            pcch = chars.Length;

            // For a read-all, pcch was -1 on entry and no buffer is written.
            if (!readAllText)
            {
                UnsafeWriteCharPtr(ref pchText, chars);
            }

            // The element is taken from the item being passed, before UpdatePosition replaces the
            // left side.
            ppElement = GetHtmlElement(pContext, m_location.LeftNode.CachedNode);

            if (fMove)
            {
                m_location.UpdatePosition(nodeAndScope.Scope, nodeAndScope.CachedNode, moveDistance);
            }
            if (m_location.LeftNode.CachedNode.Node == null)
            {
                throw new ApplicationException("Internal error! m_currentNode == null");
            }
            return 0;
        }

        /// <summary>
        /// Mirror of Left for the item right of the pointer. Unlike Left, a look without fMove
        /// restores the heading the location had before. A move that runs out past the top element
        /// marks the right side with None, so the next call reports the end.
        /// </summary>
        public int Right(bool fMove, ref MARKUP_CONTEXT_TYPE pContext, ref IHTMLElement ppElement, ref int pcch, ref char pchText)
        {
            bool readAllText = pcch == -1;
            ppElement = null;


            if (m_location.LeftNode.CachedNode.Node == null)
            {
                throw new ApplicationException("m_currentNode == null");
            }

            // A None right side, set at the end of an earlier move, means the end of the document.
            if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None)
            {
                pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
                return 0;
            }

            if (readAllText)
            {
                pcch = Int32.MaxValue;
            }
            // The heading is saved before switching, so a look without moving leaves the location
            // as it was.
            Heading oldHeading = m_location.Heading;
            m_location.Heading = Heading.Right;
       

            string chars = string.Empty;
            int moveDistance = 0;
            MarkupPointerLocation.GeckoNodeAndScope nodeAndScope;
            if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
            {
                pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
                nodeAndScope = RightReadText(pcch, out moveDistance, out chars);
            }
            else if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope && m_location.RightNode.CachedNode.Node.IsBr())
            {
                nodeAndScope = m_location.CalculateNextRightNode();
                pContext = m_location.RightNode.Scope;
                moveDistance = 1;  // all Break tags have a range with a end point that is one less than the start.
            }
            else
            {
                // Walk errors are wrapped in a FirefoxHtmlEditorException that carries the editor.
                try
                {
                    nodeAndScope = m_location.CalculateNextRightNode();
                }
                catch (Exception ex)
                {
                    throw new FirefoxHtmlEditorException(ex, m_FirefoxHtmlEditor);
                }
                pContext = m_location.RightNode.Scope;
            }


            pcch = chars.Length;

            if (!readAllText)
            {
                UnsafeWriteCharPtr(ref pchText, chars);
            }



            // The element comes from the item being passed, read before the move replaces the
            // right side.
            ppElement = GetHtmlElement(pContext, m_location.RightNode.CachedNode);

            if (fMove)
            {
                m_location.UpdatePosition(nodeAndScope.Scope, nodeAndScope.CachedNode, moveDistance);
            }
            else
            {
                m_location.Heading = oldHeading;
            }

            // A wrapper without a node comes from a walk that found no parent element; giving it
            // None scope stops later Right calls at the top of the document.
            if (m_location.RightNode.CachedNode.Node == null)
            {
                m_location.RightNode = new MarkupPointerLocation.GeckoNodeAndScope
                                           {
                                               CachedNode = m_location.RightNode.CachedNode,
                                               Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None
                                               
                                           };
            }
           
           
        

            return 0;
        }

        /// <summary>
        /// Finds the element that contains the pointer by reading the scopes on each side in the
        /// current heading's terms, then wraps it in an element adaptor; it returns 0.
        /// </summary>
        public int CurrentScope(ref IHTMLElement ppElemCurrent)
        {
            GeckoHtmlElement currentElement;

            // Right after an end tag, the closed element is a sibling, so its parent contains the
            // pointer.
            if (m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope &&  m_location.Heading == Heading.Right)
            {
                currentElement = m_location.LeftNode.CachedNode.ParentElement;
            }
            else if(m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope &&  m_location.Heading == Heading.Left)
            {
                // Under Left heading, an ExitScope on the right side is a start tag, so the
                // pointer is just before that element and its parent contains it.
                currentElement = m_location.RightNode.CachedNode.ParentElement;
            }
            else if ((m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope && m_location.Heading == Heading.Right)
                || (m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope && m_location.Heading == Heading.Left))
            {
                // Just inside the left element's start tag, that element is the scope.
                currentElement = m_location.LeftNode.CachedNode.Node as GeckoHtmlElement ?? m_location.LeftNode.CachedNode.ParentElement;
            }
            else
            {
                // Otherwise the left item's parent is taken, e.g. for text, an empty element or a
                // comment on the left.
                currentElement = m_location.LeftNode.CachedNode.ParentElement;
            }

            ppElemCurrent = HTMLElementAdaptor.CreateElementAdaptor(m_FirefoxHtmlEditor, currentElement);

            return 0;
        }

        /// <summary>
        /// Tells whether this pointer comes before pPointerThat. Different character offsets settle
        /// it directly. At equal offsets the two may still be apart by tags only, so the positions
        /// are compared item by item. Both locations, the other pointer's included, are left with
        /// Left heading; the flip keeps each position and only changes how its scopes read.
        /// </summary>
        public void IsLeftOf(IMarkupPointer pPointerThat, ref bool pfResult)
        {
            var otherPointer = (MarkupPointerAdaptor)pPointerThat;

            MarkupPointerLocation location = otherPointer.m_location;

            if (m_location.CharacterOffset == location.CharacterOffset)
            {
                location.Heading = Heading.Left;
                m_location.Heading = Heading.Left;

                // Matching sides on both pointers mean the same position, which is not to the
                // left.
                if (location.RightNode.Scope == m_location.RightNode.Scope &&
                    location.LeftNode.Scope == m_location.LeftNode.Scope &&
                    location.RightNode.CachedNode.Node.Equals(m_location.RightNode.CachedNode.Node) &&
                    location.LeftNode.CachedNode.Node.Equals(m_location.LeftNode.CachedNode.Node)

                    )
                {
                    pfResult = false;
                    return;
                }

                // The other pointer's left item is this pointer's right item, so this pointer is
                // one item to its left.
                if (location.LeftNode.Scope == m_location.RightNode.Scope && location.LeftNode.CachedNode.Node.Equals(m_location.RightNode.CachedNode.Node))
                {
                    pfResult = true;
                    return;
                }

                // Walks left from the other pointer's left item until it reaches this pointer's
                // right item; getting there with only tags passed means this pointer is to the
                // left.
                for (MarkupPointerLocation.GeckoNodeAndScope node =
                        MarkupPointerLocation.CalculateNextLeftNode(location.LeftNode.CachedNode.Node, location.LeftNode.Scope);
                     !(node.Scope == m_location.RightNode.Scope && m_location.RightNode.CachedNode.Node.Equals(node.CachedNode.Node));
                     node = MarkupPointerLocation.CalculateNextLeftNode(node.CachedNode.Node, node.Scope))
                {
                    // Passing text or a br, or running out of nodes, ends the walk with false.
                    if (node.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text ||
                        node.CachedNode.Node == null ||
                        node.CachedNode.Node.IsBr()
                        )
                    {
                        pfResult = false;
                        return;
                    }
                }

                pfResult = true;
                return;
            }
            // Example: offsets 12 and 15 give true; 15 and 12 give false.
            pfResult = m_location.CharacterOffset < location.CharacterOffset;
        }

        public void IsLeftOfOrEqualTo(IMarkupPointer pPointerThat, out bool pfResult)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reverses the question by asking the other pointer whether it is left of this one.
        /// </summary>
        public void IsRightOf(IMarkupPointer pPointerThat, out bool pfResult)
        {
            pfResult = false;
            pPointerThat.IsLeftOf(this, ref pfResult);
        }

        public void IsRightOfOrEqualTo(IMarkupPointer pPointerThat, out bool pfResult)
        {
            throw new NotImplementedException();
        }

        public void IsEqualTo(IMarkupPointer pPointerThat, ref bool pfAreEqual)
        {
            throw new NotImplementedException();
        }

        public int MoveUnit(int muAction)
        {
            throw new NotImplementedException();
        }

        public int FindText(string pchFindText, uint dwFlags, IMarkupPointer pIEndMatch, IMarkupPointer pIEndSearch)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Copies the location into a new adaptor over the same editor, so the copy can move on its
        /// own.
        /// </summary>
        public object Clone()
        {
            return new MarkupPointerAdaptor(m_FirefoxHtmlEditor)
                       {
                           m_location =  (MarkupPointerLocation)m_location.Clone()
                       };
        }

        #endregion
    }
}
