/*
 * Builds a nested split layout. SetMainPane places one pane that fills the control. Each later
 * AddSecondaryPane wraps the current outermost control in Panel1 of a new SplitContainer and puts
 * the new pane in Panel2. As a result, split container i holds secondary pane i, and the newest
 * pane sits in the outermost container. SetMainPane must run before AddSecondaryPane, because the
 * wrapping starts from outerControl. Two stored ratios set the share a new secondary pane gets,
 * and dragging any splitter updates them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Provides a standard layout, probably used in all Synozo interfaces in which the user can edit
    /// (Scripture Editor, Project Editor, Editor Manager, possibly Initial Setup).
    /// 
    /// An instance comprises three possibilities:  A single pane (only a main pane is visible), two panes
    /// (using split windows), or multiple panes, only one of which is the main pane.  When multiple panes
    /// are present (all but one of which are secondary), the operations dealing with the secondary panes
    /// specify which one they are acting upon.
    /// </summary>
    public class CollapsibleMultipaneControl : UserControl
    {
        /// <summary>
        /// The single child of this control: the main pane until a secondary pane is added, then
        /// the outermost SplitContainer.
        /// </summary>
        Control outerControl;
        Control mainPane;
        /// <summary>
        /// Kept parallel to splitContainers: the pane at each index lives in Panel2 of the
        /// container at the same index.
        /// </summary>
        readonly List<Control> secondaryControls = new List<Control>();
        readonly List<SplitContainer> splitContainers = new List<SplitContainer>();

        private IContainer components;
        /// <summary>
        /// The fraction of the container's height (horizontal splits) or width (vertical splits)
        /// given to a newly added secondary pane.
        /// </summary>
        double defaultHorizontalSplitterRatio = .25;
        double defaultVerticalSplitterRatio = .25;

        public CollapsibleMultipaneControl()
        {
            InitializeComponent();
        }

        public int SecondaryPaneCount
        {
            get { return secondaryControls.Count; }
        }

        public double DefaultHorizontalSplitterRatio
        {
            get { return defaultHorizontalSplitterRatio; }
            set { defaultHorizontalSplitterRatio = value; }
        }

        public double DefaultVerticalSplitterRatio
        {
            get { return defaultVerticalSplitterRatio; }
            set { defaultVerticalSplitterRatio = value; }
        }

        public bool GetCollapsedState(int secondaryPaneIndex)
        {
            SplitContainer splitContainer = splitContainers[secondaryPaneIndex];
            return splitContainer.Panel2Collapsed;
        }

        public void SetCollapsedState(int secondaryPaneIndex, bool collapsed)
        {
            SplitContainer splitContainer = splitContainers[secondaryPaneIndex];
            splitContainer.Panel2Collapsed = collapsed;
        }

        /// <summary>
        /// Panel2 size is what remains after the splitter distance. For example, a width of 800 and
        /// a distance of 600 give 200.
        /// </summary>
        public int GetSecondaryPaneSize(int secondaryPaneIndex)
        {
            SplitContainer splitContainer = splitContainers[secondaryPaneIndex];
            if (splitContainer.Orientation == Orientation.Vertical)
                return splitContainer.Width - splitContainer.SplitterDistance;
            else
                return splitContainer.Height - splitContainer.SplitterDistance;
        }

        public void SetSecondaryPaneSize(int secondaryPaneIndex, int size)
        {
            SplitContainer splitContainer = splitContainers[secondaryPaneIndex];
            int useSize = splitContainer.Orientation == Orientation.Vertical ?
                splitContainer.ClientSize.Width : splitContainer.ClientSize.Height;
            // For example, a client width of 800 and a requested size of 200 give a distance of
            // 600. The distance is then clamped between Panel1MinSize and useSize minus
            // Panel2MinSize.
            int newSplitterDistance = useSize - size;
            if (newSplitterDistance > useSize - splitContainer.Panel2MinSize)
                newSplitterDistance = useSize - splitContainer.Panel2MinSize;
            if (newSplitterDistance < splitContainer.Panel1MinSize)
                newSplitterDistance = splitContainer.Panel1MinSize;
            // After the lower clamp, the distance can still exceed the upper bound when the
            // container is smaller than both minimum sizes combined; the splitter is then left
            // unchanged.
            if (newSplitterDistance > useSize - splitContainer.Panel2MinSize)
                return;     // Apparently the main control is not drawn or something.
            try
            {
                splitContainer.SplitterDistance = newSplitterDistance;
            }
            catch (Exception ex)
            {
                // A rejected distance is only reported with its sizes and is not rethrown.
                Trace.Fail(string.Format("Set SecondaryViewHeight:  value: {0}; Height: {1}; ClientSize.Height: {2}; Panel1MinSize: {3}; Panel2MinSize: {4}", 
                    size, splitContainer.Height, splitContainer.ClientSize.Height, splitContainer.Panel1MinSize, splitContainer.Panel2MinSize), ex.Message);
            }
        }

        /// <summary>
        /// Index 0 is the main pane here, so secondary panes are offset by one compared with the
        /// zero-based index used by the other pane methods.
        /// </summary>
        public Control GetPane(int paneIndex)
        {
            return paneIndex == 0 ? mainPane : secondaryControls[paneIndex - 1];
        }

        public void SetMainPane(Control control)
        {
            // Replaces the whole layout, disposing any existing panes and split containers.
            DisposePanes();
            mainPane = control;
            outerControl = mainPane;
            outerControl.Dock = DockStyle.Fill;
            Controls.Add(outerControl);
        }

        public void DisposePanes()
        {
            if (outerControl != null)
            {
                Controls.Remove(outerControl);
                // Disposing a WinForms control disposes its children, so every nested container
                // and pane goes with it.
                outerControl.Dispose();
            }
            outerControl = null;
            mainPane = null;
            secondaryControls.Clear();
            splitContainers.Clear();
        }

        public void AddSecondaryPane(Control control, bool vertical)
        {
            // The current outer control is detached first, so it can be re-parented into Panel1 of
            // the new container.
            Controls.Remove(outerControl);
            SplitContainer splitContainer = new SplitContainer
            {
                BorderStyle = BorderStyle.Fixed3D,
                Orientation = vertical ? Orientation.Vertical : Orientation.Horizontal,
              Dock = DockStyle.Fill};
            outerControl.Dock = DockStyle.Fill;
            control.Dock = DockStyle.Fill;
            splitContainer.Panel1.Controls.Add(outerControl);
            splitContainer.Panel2.Controls.Add(control);
            AddCloseButton(splitContainer);
            secondaryControls.Add(control);
            splitContainers.Add(splitContainer);
            outerControl = splitContainer;
            Controls.Add(outerControl);
            // For example, a vertical container 800 wide with a ratio of .25 gives the new pane
            // 200.
            int paneIndex = splitContainers.Count - 1;
            double ratio = splitContainer.Orientation == Orientation.Vertical ?
                splitContainer.Width * defaultVerticalSplitterRatio : 
                splitContainer.Height * defaultHorizontalSplitterRatio;
            SetSecondaryPaneSize(paneIndex, (int)ratio);
            splitContainer.SplitterMoved += splitContainer_SplitterMoved;
        }

        void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            SplitContainer splitContainer = (SplitContainer)sender;
            if (splitContainer.Orientation != Orientation.Vertical)
            {
                // Stores the secondary pane's share. A height of 400 with SplitY 300 gives 1 - .75
                // = .25. The result is shared by all later panes of that orientation.
                defaultHorizontalSplitterRatio = 1 - ((double)e.SplitY / splitContainer.Height);
            }
            else
            {
                defaultVerticalSplitterRatio = 1 - ((double)e.SplitX / splitContainer.Width);
            }
        }


        void AddCloseButton(SplitContainer splitContainer)
        {
            // Sized 12 by 12 and placed that far plus the scroll bar width from the right edge.
            // The top-right anchor keeps it there on resize.
            Button closeButton = new Button
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                BackColor = Color.White,
                BackgroundImage = Properties.Resources.close_icon,
                BackgroundImageLayout = ImageLayout.Stretch,
                FlatStyle = FlatStyle.Flat,
                Location = new Point(splitContainer.Panel2.ClientSize.Width - 12 - SystemInformation.VerticalScrollBarWidth, 0),
                Name = "closeButton",
                Size = new Size(12, 12)
            };
            closeButton.FlatAppearance.BorderSize = 2;
            closeButton.FlatAppearance.BorderColor = Color.White;
            // Closing only collapses Panel2, so SetCollapsedState(index, false) can show the pane
            // again. Focus returns to the main pane.
            closeButton.Click += delegate
            {
                splitContainer.Panel2Collapsed = true;
                mainPane.Focus();
            };
            splitContainer.Panel2.Controls.Add(closeButton);
            // The pane's control fills Panel2, so the button is raised to be drawn above it.
            closeButton.BringToFront();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
