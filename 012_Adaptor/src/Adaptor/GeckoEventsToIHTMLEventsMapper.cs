/*
 * Turns DOM events raised by a Gecko-based editor into IHTMLEventObj-style event objects and
 * passes them to registered edit designers and to this class's HtmlEvent and BeforeNavigate
 * events. The constructor subscribes one handler per DOM event. Most handlers first drop the event
 * when the hosting form is disabled on Linux, then build an AdaptorHTMLEventObj and hand it to
 * DoEvent. DoEvent runs a fixed pipeline: dropper check, accelerator translation for keydown,
 * designer pre-handling, HtmlEvent, dropper bookkeeping, then designer post-handling and
 * notification. Shared state between handlers is the designer list, the NextEventDropper and a
 * context-menu event that Linux holds back until the next mouseup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Gecko.DOM;
using quavitra;
using Utilities;

namespace Adaptor
{
    /// <summary>
    /// Map Gecko Events to IHTMLEvents
    /// </summary>
    public class GeckoEventsToIHTMLEventsMapper : IHtmlEditorAdaptorEvents
    {
        /// <summary>
        /// Editor whose DOM events are subscribed; it also supplies ReadyState, key preview and
        /// command-key processing, and the AdaptorBackReference that receives WinForms-style mouse
        /// callbacks.
        /// </summary>
        private readonly FirefoxHtmlEditor m_firefoxHtmlEditor;
        /// <summary>
        /// Designers are consulted in registration order through Any, which stops at the first
        /// designer returning 0, so later designers are not called for that step.
        /// </summary>
        private readonly List<IHTMLEditDesigner> m_editDesignerCollection = new List<IHTMLEditDesigner>();
        /// <summary>
        /// Consulted before and after events; when BeforeEvent returns true the handler abandons
        /// the event entirely.
        /// </summary>
        private NextEventDropper m_nextEventDropper = new NextEventDropper();
        /// <summary>
        /// Set only on Linux by the context-menu handler and run and cleared by the next mouseup;
        /// null when nothing is pending.
        /// </summary>
        private DelayedLinuxContextMenuEvent _delayedLinuxContextMenuEvent;


        //MAPPING EVENTS


        #region ctor()

        public GeckoEventsToIHTMLEventsMapper(FirefoxHtmlEditor firefoxHtmlEditor) 
        {

            m_firefoxHtmlEditor = firefoxHtmlEditor;
            m_firefoxHtmlEditor.DomCompositionStart += HandleDomCompositionStart;
            m_firefoxHtmlEditor.DomCompositionEnd += HandleDomCompositionEnd;
            m_firefoxHtmlEditor.DomContextMenu += HandleDomContextMenu;
            m_firefoxHtmlEditor.DomKeyDown += HandleDomKeyDown;
            m_firefoxHtmlEditor.DomKeyUp += HandleDomKeyUp;
            m_firefoxHtmlEditor.DomKeyPress += HandleDomKeyPress;
            m_firefoxHtmlEditor.DomMouseDown += HandleDomMouseDown;
            m_firefoxHtmlEditor.DomMouseUp += HandleDomMouseUp;
            m_firefoxHtmlEditor.DomMouseScroll += HandleDomMouseScroll;

            m_firefoxHtmlEditor.DomClick += HandleDomClick;
            m_firefoxHtmlEditor.DomFocus += HandleDomFocus;
            m_firefoxHtmlEditor.DomBlur += HandleDomBlur;
            m_firefoxHtmlEditor.DomMouseMove += HandleDomMouseMove;
            m_firefoxHtmlEditor.DomDoubleClick += HandleDomDoubleClick;

            // SimulateBeforeNaviage is read once here. When it is set, Navigating is not
            // subscribed, and BeforeNavigate is raised instead from mousedown and click on anchors
            // and submit buttons.
            if (m_firefoxHtmlEditor.SimulateBeforeNaviage) return;
            m_firefoxHtmlEditor.Navigating += HandleNavigating;
        }
        #endregion ctor()

  
        /// <summary>
        /// Returns true on non-Linux platforms and whenever the editor, its back reference or its
        /// form cannot be found. Otherwise it mirrors Enabled of the form that contains the back
        /// reference. The cast requires AdaptorBackReference to be a Control.
        /// </summary>
        public bool EnableGecko
        {
            get
            {
                if (false == Xpcom.IsLinux) return true;
                if (null == m_firefoxHtmlEditor) return true;
                if (null == m_firefoxHtmlEditor.AdaptorBackReference) return true;
                if (((Control) m_firefoxHtmlEditor.AdaptorBackReference).FindForm() == null) return true;
                return ((Control)m_firefoxHtmlEditor.AdaptorBackReference).FindForm().Enabled;
            }
        }

        #region HandleNavigating
        /// <summary>
        /// Lets BeforeNavigate subscribers veto a real navigation; used only when navigation is not
        /// simulated.
        /// </summary>
        private void HandleNavigating(object sender, GeckoNavigatingEventArgs geckoNavigatingEventArgs)
        {
            if (CancelEventIfDisabled(geckoNavigatingEventArgs))
                return;

            // Navigations that happen while the document's ReadyState is anything other than
            // "complete" pass through without raising BeforeNavigate.
            if (((FirefoxHtmlEditor) sender).ReadyState != "complete")
                return;
            
            geckoNavigatingEventArgs.Cancel = InvokeBeforeNavigate(geckoNavigatingEventArgs.Uri.AbsoluteUri);
        }
        #endregion HandleNavigating


        #region SetEditDesigner()
        /// <summary>
        /// No duplicate check is made, so adding the same designer twice makes it run twice in each
        /// step.
        /// </summary>
        public void SetEditDesigner(IHTMLEditDesigner ds)
        {
            m_editDesignerCollection.Add(ds);
        }

        #endregion SetEditDesigner()

        #region ClearEditDesigners()
        public void ClearEditDesigners()
        {
            m_editDesignerCollection.Clear();
        }

        #endregion ClearEditDesigners()

        #region DoEvent()
        /// <summary>
        /// Central pipeline shared by most handlers. Handled on the Gecko event is only ever set to
        /// true here, never reset, so any designer that claims the event in any step leaves it
        /// marked for the caller.
        /// </summary>
        protected void DoEvent(AdaptorHTMLEventObj htmlEventObj, GeckoDomEventArgs geckoEvent)
        {
            // A dropped event reaches neither designers nor HtmlEvent subscribers.
            if (m_nextEventDropper.BeforeEvent(htmlEventObj, geckoEvent))
                return;

            // Only keydown goes through TranslateAccelerator. If a designer claims it, the dropper
            // is told, so its later BeforeEvent calls can take that into account.
            if (htmlEventObj.EventType == "keydown")
            {
                CallTranslateAcceleratorOnEditDesigners(htmlEventObj, geckoEvent);
                if (geckoEvent.Handled)
                    m_nextEventDropper.KeyDownWasHandledByAccelerator();
            }

            CallPreHandleEventOnEditDesigners(htmlEventObj, geckoEvent);
            
            // HtmlEvent is raised even if a designer already claimed the event in pre-handling;
            // AfterEvent runs before the post-handling steps.
            InvokeHtmlEvent(htmlEventObj);
            m_nextEventDropper.AfterEvent(htmlEventObj, geckoEvent);

            CallPostHandleEventOnEditDesigners(htmlEventObj,geckoEvent);
            CallPostEditorEventNotifyOnEditDesigners(htmlEventObj,geckoEvent);
        }
        #endregion DoEvent()

        #region CallPreHandleEventOnEditDesigners()
        protected void CallPreHandleEventOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, GeckoDomEventArgs geckoEvent)
        {
            // Following the MSHTML designer convention, a return value of 0 (S_OK) means the
            // designer handled the event. The first argument is passed as 0 to every designer.
            if (m_editDesignerCollection.Any(list => 0 == list.PreHandleEvent(0, htmlEventObj)))
                geckoEvent.Handled = true;
        }
        #endregion CallPreHandleEventOnEditDesigners()

        #region CallPostHandleEventOnEditDesigners()
        protected void CallPostHandleEventOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, GeckoDomEventArgs geckoEvent)
        {
            if (m_editDesignerCollection.Any(list => 0 == list.PostHandleEvent(0, htmlEventObj)))
                geckoEvent.Handled = true;
        }
        #endregion CallPostHandleEventOnEditDesigners()

        #region CallPostEditorEventNotifyOnEditDesigners()
        protected void CallPostEditorEventNotifyOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, GeckoDomEventArgs geckoEvent)
        {
            if (m_editDesignerCollection.Any(list => 0 == list.PostEditorEventNotify(0, htmlEventObj)))
                geckoEvent.Handled = true;
        }
        #endregion CallPostEditorEventNotifyOnEditDesigners()

        #region CallTranslateAcceleratorOnEditDesigners()
        protected void CallTranslateAcceleratorOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, GeckoDomEventArgs geckoEvent)
        {
            if (m_editDesignerCollection.Any(list => 0 == list.TranslateAccelerator(0, htmlEventObj)))
                geckoEvent.Handled = true;
        }
        #endregion CallTranslateAcceleratorOnEditDesigners()

        #region ConvertGeckoButtonValueToIHTMLEventObjButtonValue
        /// <summary>
        /// Produces the IHTMLEventObj button values: left 1, right 2, middle 4, none 0. Any other
        /// Gecko value throws NotImplementedException.
        /// </summary>
        private int ConvertGeckoButtonValueToIHTMLEventObjButtonValue(GeckoMouseButton button)
        {
            switch (button) 
            {
                case GeckoMouseButton.Left:
                    return 1;
                case GeckoMouseButton.Right:
                    return 2;
                case GeckoMouseButton.Middle:
                    return 4;
                case GeckoMouseButton.None:
                    return 0;
                default:
                    throw new NotImplementedException(string.Format("Unexpected button value {0}",button));

            }
        }
        #endregion ConvertGeckoButtonValueToIHTMLEventObjButtonValue

        #region ConvertGeckoButtonValueToMouseButtonsValue
        /// <summary>
        /// Same mapping for WinForms MouseButtons, used for the callbacks sent to
        /// AdaptorBackReference; unknown values throw.
        /// </summary>
        private MouseButtons ConvertGeckoButtonValueToMouseButtonsValue(GeckoMouseButton button)
        {
            switch(button)
            {
                case GeckoMouseButton.None:
                    return MouseButtons.None;
                case GeckoMouseButton.Left:
                    return MouseButtons.Left;
                case GeckoMouseButton.Right:
                    return MouseButtons.Right;
                case GeckoMouseButton.Middle:
                    return MouseButtons.Middle;
                default:
                    throw new NotImplementedException(string.Format("Unexpected button value {0}", button));
            }
        }
        #endregion ConvertGeckoButtonValueToMouseButtonsValue

        #region CancelEventIfDisabled
        /// <summary>
        /// If the Editor or the FormsHost is disabled, the event is canceled.
        /// (We had to do this for Linux, because otherwise editing is possible
        /// regardless of disabled state.)
        /// </summary>
        protected bool CancelEventIfDisabled(GeckoDomEventArgs arg)
        {
            // Both stopping propagation and preventing the default are needed so that neither
            // other listeners nor Gecko's own editing act on the event; the true result tells the
            // caller to return at once.
            if (false == EnableGecko)
            {
                arg.StopPropagation();
                arg.PreventDefault();
                return true;
            }
            return false;
        }
        #endregion CancelEventIfDisabled

        #region CancelEventIfDisabled(Navigating)
        protected bool CancelEventIfDisabled(GeckoNavigatingEventArgs arg)
        {
            if (false == EnableGecko)
            {
                // Navigating carries no DOM event, so cancelling the navigation is the only way to
                // block it.
                arg.Cancel = true;
                return true;
            }
            return false;
        }
        #endregion CancelEventIfDisabled(Navigating)

        #region HandleDomCompositionStart

        private void HandleDomCompositionStart(object sender, GeckoDomEventArgs e)
        {
        }

        #endregion HandleDomCompositionStart

        #region HandleDomCompositionEnd

        private void HandleDomCompositionEnd(object sender, GeckoDomEventArgs e)
        {
        }

        #endregion HandleDomCompositionEnd

        #region HandleDomContextMenu
        /// <summary>
        /// Builds a contextmenu event with modifier keys and the target element. The event is not
        /// passed straight to DoEvent on Linux.
        /// </summary>
        private void HandleDomContextMenu(object sender, GeckoDomMouseEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;
            
            var htmlEventObj = new AdaptorHTMLEventObj 
                                    {
                                        EventType = "contextmenu",
                                        AltKey = e.AltKey,
                                        CtrlKey = e.CtrlKey,
                                        ShiftKey = e.ShiftKey
                                    };
            if (e.Target != null)
                htmlEventObj.SrcElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, e.Target);

            // On Linux the event is stored and run by HandleDomMouseUp after that mouseup has gone
            // through DoEvent. A second context menu before any mouseup replaces the first one.
            if (Platform.IsLinux)
            {
                _delayedLinuxContextMenuEvent = new DelayedLinuxContextMenuEvent(htmlEventObj, e, DoEvent);
            }
            else
            {
                DoEvent(htmlEventObj, e);
            }
        }
        #endregion HandleDomContextMenu

        #region HandleDomKeyUp
        /// <summary>
        /// Keyup only goes through the editor's key preview; it never reaches designers or
        /// HtmlEvent.
        /// </summary>
        private void HandleDomKeyUp(object sender, GeckoDomKeyEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;

            if (m_firefoxHtmlEditor.DoProcessKeyPreview(e, GeckoKeyConverterMode.KeyUp))
                e.PreventDefault();
        }
        #endregion HandleDomKeyUp

        #region HandleDomKeyDown
        /// <summary>
        /// Keydown is converted to a Windows virtual-key code before it enters the designer
        /// pipeline.
        /// </summary>
        private void HandleDomKeyDown(object sender, GeckoDomKeyEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;

            var htmlEventObj = new AdaptorHTMLEventObj
                                   {
                                       keyCode = GeckoKeyConverter.FirefoxVKtoWinVK(e.KeyCode)
                                   };
            // A result of 0 from the converter means no mapping exists, so the raw character code
            // is used instead; for example, KeyChar 'a' gives keyCode 97.
            if (htmlEventObj.keyCode == 0)
                htmlEventObj.keyCode = (int)e.KeyChar;
            htmlEventObj.EventType = "keydown";
            htmlEventObj.CtrlKey = e.CtrlKey;
            htmlEventObj.ShiftKey = e.ShiftKey;
            htmlEventObj.AltKey = e.AltKey;
            DoEvent(htmlEventObj, e);
        }
        #endregion HandleDomKeyDown

        #region HandleDomKeyPress
        /// <summary>
        /// Keypress order matters: key preview first, then the dropper, then command-key
        /// processing, then DoEvent. Each earlier stage that consumes the key prevents Gecko's
        /// default and skips the rest.
        /// </summary>
        private void HandleDomKeyPress(object sender, GeckoDomKeyEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;

            if (m_firefoxHtmlEditor.DoProcessKeyPreview(e, GeckoKeyConverterMode.KeyPress))
            {
                e.PreventDefault();
                return;
            }

            var htmlEventObj = new AdaptorHTMLEventObj
            {
                keyCode = GeckoKeyConverter.FirefoxVKtoWinVK(e.KeyCode)
            };
            // Unlike keydown, the fallback goes through ConvertKeyCharCodeToKeys rather than the
            // raw character code.
            if (htmlEventObj.keyCode == 0)
            {
                htmlEventObj.keyCode = (int)GeckoKeyConverter.ConvertKeyCharCodeToKeys(e.KeyChar);
            }
            htmlEventObj.EventType = "keypress";
            htmlEventObj.CtrlKey = e.CtrlKey;
            htmlEventObj.ShiftKey = e.ShiftKey;
            htmlEventObj.AltKey = e.AltKey;
            // The dropper is checked here so that a dropped keypress also skips DoProcessCmdKey;
            // DoEvent then consults the dropper again.
            if (m_nextEventDropper.BeforeEvent(htmlEventObj, e))
                return;

            if (m_firefoxHtmlEditor.DoProcessCmdKey(e, GeckoKeyConverterMode.KeyPress))
            {
                e.PreventDefault();
                return;
            }
            DoEvent(htmlEventObj, e);
            
            // The default action is prevented if a designer claimed the key or the editor handled
            // it as a copy/paste shortcut. Because of short-circuit evaluation,
            // HandleCopyPasteShortCutKeys is not called once Handled is set.
            if (e.Handled || m_firefoxHtmlEditor.HandleCopyPasteShortCutKeys(e))
                e.PreventDefault();
        }
        #endregion HandleDomKeyPress

        #region HandleDomMouseDown
        private void HandleDomMouseDown(object sender, GeckoDomMouseEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;


            bool beforeNavigateCanceled = false;
            var htmlEventObj = new AdaptorHTMLEventObj { EventType = "mousedown" };
            if (e.Target != null)
                htmlEventObj.SrcElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, e.Target);
            htmlEventObj.Button = ConvertGeckoButtonValueToIHTMLEventObjButtonValue(e.Button);
            // For the HTML event, a press with no reported button is treated as left (1). The
            // WinForms callback below still receives MouseButtons.None.
            if (e.Button == GeckoMouseButton.None)
                htmlEventObj.Button = 1;

            htmlEventObj.ScreenX = e.ScreenX;
            htmlEventObj.ScreenY = e.ScreenY;
            htmlEventObj.ClientX = e.ClientX;
            htmlEventObj.ClientY = e.ClientY;
            DoEvent(htmlEventObj, e);

            // The host control only sees the mouse-down when no designer claimed it. Client
            // coordinates are passed, with zero clicks and zero wheel delta.
            if (!e.Handled && m_firefoxHtmlEditor.AdaptorBackReference != null)
            {
                var geckoEventArgs = e;
                var mouseEventArgs = new MouseEventArgs(ConvertGeckoButtonValueToMouseButtonsValue(e.Button), 0, geckoEventArgs.ClientX, geckoEventArgs.ClientY, 0);
                m_firefoxHtmlEditor.AdaptorBackReference.InvokeOnMouseDown(mouseEventArgs);
            }

            // Simulated navigation for clicks inside a link. Anchor targets are left to the click
            // handler, and image targets are skipped entirely. The walk starts at the target's
            // parent and stops at the first enclosing anchor, whose Href is offered to
            // BeforeNavigate.
            if (m_firefoxHtmlEditor.SimulateBeforeNaviage && e.Target != null && !(e.Target is GeckoAnchorElement || e.Target is GeckoImageElement))
            {
                var p = e.Target;
                while (p != null)
                {
                    p = p.Parent;
                    if (p is GeckoAnchorElement)
                    {
                        var uri = (p as GeckoAnchorElement).Href;
                        beforeNavigateCanceled = InvokeBeforeNavigate(uri);
                        break;
                    }
                }
            }

            // Only a vetoed navigation blocks the mousedown; otherwise Gecko processes it
            // normally.
            if (!beforeNavigateCanceled)
                return;

            e.StopPropagation();
            e.PreventDefault();
        }
        #endregion HandleDomMouseDown

        #region HandleDomMouseUp
        private void HandleDomMouseUp(object sender, GeckoDomMouseEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;

            var htmlEventObj = new AdaptorHTMLEventObj { EventType = "mouseup" };
            if (e.Target != null)
                htmlEventObj.SrcElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, e.Target);
            htmlEventObj.Button = ConvertGeckoButtonValueToIHTMLEventObjButtonValue(e.Button);
            if (e.Button == GeckoMouseButton.None)
                htmlEventObj.Button = 1;
            htmlEventObj.ScreenX = e.ScreenX;
            htmlEventObj.ScreenY = e.ScreenY;
            htmlEventObj.ClientX = e.ClientX;
            htmlEventObj.ClientY = e.ClientY;
            DoEvent(htmlEventObj, e);

            // The deferred Linux context menu runs only after the mouseup has gone through
            // DoEvent, so designers see mouseup before contextmenu.
            if (_delayedLinuxContextMenuEvent != null)
            {
                _delayedLinuxContextMenuEvent.Run();
                _delayedLinuxContextMenuEvent = null;
            }

            if (!e.Handled && m_firefoxHtmlEditor.AdaptorBackReference != null)
            {
                var geckoEventArgs = e;
                var mouseEventArgs = new MouseEventArgs(ConvertGeckoButtonValueToMouseButtonsValue(e.Button), 0, geckoEventArgs.ClientX, geckoEventArgs.ClientY, 0);
                m_firefoxHtmlEditor.AdaptorBackReference.InvokeOnMouseUp(mouseEventArgs);
            }
        }
        #endregion HandleDomMouseUp

        #region HandleDomMouseScroll
        /// <summary>
        /// Wheel events skip the disabled check, the dropper and post-handling; designers only
        /// pre-handle them, and HtmlEvent is raised whatever they return.
        /// </summary>
        private void HandleDomMouseScroll(object sender, GeckoDomMouseEventArgs e)
        {
            // Detail is negated and scaled by 40 to give a Windows-style wheel delta; for example,
            // Detail 3 gives -120 (one standard notch), and Detail -3 gives 120.
            int wheelDelta = -(e.Detail * 40);
            var htmlEventObj = new AdaptorHtmlEventObj4(wheelDelta);
            CallPreHandleEventOnEditDesigners(htmlEventObj, e);
            InvokeHtmlEvent(htmlEventObj);
        }
        #endregion HandleDomMouseScroll

        #region HandleDomFocus
        /// <summary>
        /// Focus is reported as focusin directly through HtmlEvent; designers and the dropper are
        /// not involved.
        /// </summary>
        private void HandleDomFocus(object sender, GeckoDomEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;

            var htmlEventObj = new AdaptorHTMLEventObj { EventType = "focusin" };
            if (e.Target != null)
                htmlEventObj.SrcElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, e.Target);
            InvokeHtmlEvent(htmlEventObj);
        }
        #endregion HandleDomFocus

        #region HandleDomBlur

        /// <summary>
        /// Blur has no disabled check, so focusout is raised even while the form is disabled.
        /// </summary>
        private void HandleDomBlur(object sender, GeckoDomEventArgs e)
        {
            var htmlEventObj = new AdaptorHTMLEventObj { EventType = "focusout" };
            if (e.Target != null)
                htmlEventObj.SrcElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, e.Target);
            InvokeHtmlEvent(htmlEventObj);
        }

        #endregion HandleDomBlur

        #region HandleDomClick
        private void HandleDomClick(object sender, GeckoDomEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;
            var htmlEventObj = new AdaptorHTMLEventObj { EventType = "click" };

            // The dropper is checked before simulated navigation, so a dropped click cannot raise
            // BeforeNavigate.
            if (m_nextEventDropper.BeforeEvent(htmlEventObj, e))
                return;

            var beforeNavigateCanceled = false;
            string uri;
            // With simulated navigation, a click on an anchor offers its Href, and a click on a
            // submit input offers its form's Action. The input type is compared after ToLower, so
            // "SUBMIT" also matches, and a submit input without a form raises nothing.
            if (m_firefoxHtmlEditor.SimulateBeforeNaviage && (e.Target != null && e.Target is GeckoAnchorElement))
            {
                uri = (e.Target as GeckoAnchorElement).Href;
                beforeNavigateCanceled = InvokeBeforeNavigate(uri);
            } else if (m_firefoxHtmlEditor.SimulateBeforeNaviage && (e.Target != null && e.Target is GeckoInputElement))
            {
                var element = (GeckoInputElement) e.Target;
                if (element.Type.ToLower()=="submit")
                {
                    var form = element.Form;
                    if (form != null)
                        beforeNavigateCanceled = this.InvokeBeforeNavigate(form.Action);
                }
            }
 
            // DoEvent still runs for a vetoed click; propagation is stopped only afterwards.
            DoEvent(htmlEventObj, e);
            if (!beforeNavigateCanceled)
                return;

            e.StopPropagation();
            e.PreventDefault();
        }
        #endregion HandleDomClick

        #region HandleDomMouseMove
        /// <summary>
        /// Besides the pipeline, the host is given a mouse move with no button and client
        /// coordinates. The cast assumes Gecko delivers mouse event args here.
        /// </summary>
        private void HandleDomMouseMove(object sender, GeckoDomEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;

            var htmlEventObj = new AdaptorHTMLEventObj { EventType = "mousemove" };
            if (e.Target != null)
                htmlEventObj.SrcElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, e.Target);
            DoEvent(htmlEventObj, e);

            if (!e.Handled && m_firefoxHtmlEditor.AdaptorBackReference != null)
            {
                var geckoEventArgs = (GeckoDomMouseEventArgs)e;
                var mouseEventArgsButton = MouseButtons.None;
                var mouseEventArgs = new MouseEventArgs(mouseEventArgsButton, 0, geckoEventArgs.ClientX, geckoEventArgs.ClientY, 0);
                m_firefoxHtmlEditor.AdaptorBackReference.InvokeOnMouseMove(mouseEventArgs);
            }
        }
        #endregion HandleDomMouseMove

        #region HandleDomDoubleClick
        /// <summary>
        /// Double-click bypasses designers and HtmlEvent; it is only forwarded to the host, and
        /// only when a back reference exists.
        /// </summary>
        private void HandleDomDoubleClick(object sender, GeckoDomEventArgs e)
        {
            if (CancelEventIfDisabled(e))
                return;
            if (m_firefoxHtmlEditor.AdaptorBackReference != null)
                m_firefoxHtmlEditor.AdaptorBackReference.InvokeOnDoubleClick();
        }
        #endregion HandleDomDoubleClick

        /// <summary>
        /// Fire the HtmlEvent event.
        /// </summary>
        internal void InvokeHtmlEvent(AdaptorHTMLEventObj e)
        {
            // With no subscribers the event object is discarded and nothing else happens.
            if (HtmlEvent != null)
                HtmlEvent(this, new HtmlEventArgs(e));
        }


        /// <summary>
        /// Fire the BeforeNavigate event.
        /// </summary>
        /// <param name="target">target url to navigate</param>
        internal bool InvokeBeforeNavigate(string target)
        {
            // Returns false when nobody subscribes, so navigation proceeds. All subscribers share
            // one args object, and its Cancel value after the last one decides the result.
            bool navigationCanceled = false;
            if (BeforeNavigate != null)
            {
                var args = new BeforeNavigateEventArgs(target);
                BeforeNavigate(this, args);
                if (args.Cancel) 
                    navigationCanceled = true;
            }
            return navigationCanceled;
        }

        public event HtmlNavigateEventHandler Navigate;
        public event ReadyStateChangedHandler ReadyStateChanged;
        public event UpdateUIHandler UpdateUI;
        public event HtmlKeyPressHandler HtmlKeyPress;
        public event HtmlEventHandler HtmlEvent;
        public event BeforeNavigateEventHandler BeforeNavigate;
        public event BeforeShortcutEventHandler BeforeShortcut;
        public event BeforePasteHandler BeforePaste;
        public event EventHandler ContentChanged;
        public event DragEnteredHandler DragEntered;
        public event GetDropTypeHandler GetDropType;
        public event DragDropStartedHandler DragDropStarted;
        public event DragLeavedHandler DragLeaved;
    }
}
