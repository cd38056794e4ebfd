using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Utilities
{
    /// <summary>
    /// Hooks up a Windows forms Form such that its size and position are saved when closing and restored when opening again.
    /// Hook this up in the Form's constructor like this:
    /// DialogRestorer.Register(this);
    /// </summary>
    public static class DialogRestorer
    {
        // allows the dialog to be located seperately for type of DialogRestorerInstance derived mdi child form
        // so that the popup edit forms won't lie on each other
        public static void Register(Form theForm)
        {
            // apply saved state immediately so that size and position are available in the constructor
            Size size = Memento.Get<DialogState>(theForm.GetType(), GetFormKey(theForm)).Bounds.Size;
            // An empty size means nothing was saved yet, so the designer size is kept.
            if (!size.IsEmpty)
            {
                theForm.Size = size;
            }

            theForm.Load += OnLoad;
            theForm.FormClosing += OnClosing;
        }

        static string GetFormKey(Form form)
        {
            return form.Name + "_SavedDialogState";
        }

        public static void OnLoad(object sender, System.EventArgs e)
        {
            var theForm = sender as Form;
            DialogState dialogState = Memento.Get<DialogState>(theForm.GetType(), GetFormKey(theForm));
            dialogState.ApplyTo(theForm);
        }

        public static void OnClosing(object sender, FormClosingEventArgs e)
        {
            var theForm = sender as Form;

            // Only the first instance (InstanceNbr 0) saves its state, so offset copies do not
            // overwrite the saved position.
            if (theForm is DialogRestorerInstance == false || ((DialogRestorerInstance)theForm).InstanceNbr == 0)
            {
                Memento.Set<DialogState>(theForm.GetType(), GetFormKey(theForm), new DialogState(theForm));
            }

        }
    }

    public class DialogState
    {
        public bool isSetup = false;
        public FormWindowState State;
        public Rectangle Bounds;

        public DialogState(Form form)
        {
            State = form.WindowState;
            // When the form is minimized or maximized, the normal-state bounds are stored so the
            // form can be restored to them.
            Bounds = (State == FormWindowState.Normal) ? form.Bounds : form.RestoreBounds;
            isSetup = true;
        }

        public DialogState()
        {
        }

        public void ApplyTo(Form form)
        {
            //apply only the Size values only if AutoSize is enabled
            if (!isSetup || Winforms.ControlExtensions.PortableModifierKeys==Keys.Shift)
            {
                State = form.WindowState;
                Bounds = (State == FormWindowState.Normal) ? form.Bounds : form.RestoreBounds;
            }
            else if (form.AutoSize)
            {
                Bounds.Width = form.Bounds.Width;
                Bounds.Height = form.Bounds.Height;
            }

            Rectangle theBounds = Bounds;
            FormWindowState theState = State;
            RestoreForm(form, theBounds, theState);
        }

        static bool PointOnScreen(Point point)
        {
            Rectangle screenArea = Screen.GetWorkingArea(point);
            return screenArea.Contains(point);
        }

        public static void RestoreForm(Form form, Rectangle bounds, FormWindowState state)
        {
            // Uses the working area of the screen that holds most of the bounds.
            var screenArea = Screen.GetWorkingArea(bounds);

            Trace.TraceInformation("DialogRestorer.RestoreForm screen={0}", screenArea);
            if (form is DialogRestorerInstance)
            {
                // in the "MultipleFormInstances" framework, put each new dialog box a little lower and to the right so that they can be seen overlapping and not lost underneath each other
                var indent = ((DialogRestorerInstance)form).InstanceNbr * 25;
                bounds.Y += indent;
                bounds.X += indent;
            }

            // all corners are on a screen
            if (PointOnScreen(new Point(bounds.X, bounds.Y)) && 
                PointOnScreen(new Point(bounds.X + bounds.Width - 1, bounds.Y)) &&
                PointOnScreen(new Point(bounds.X, bounds.Y + bounds.Height - 1)) &&
                PointOnScreen(new Point(bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1)))
            {
                // bounds span more than one screen: keep them as they are
                if (bounds.Width > screenArea.Width || bounds.Height > screenArea.Height)
                {
                    form.Bounds = bounds;
                    return;
                }
            }

            bool formAutoSize = form.AutoSize;
            // Bounds wider or taller than the screen turn off AutoSize so that they can be
            // clamped; DialogResizeStopper then holds the result.
            if (bounds.Width > screenArea.Width || bounds.Height > screenArea.Height)
            {
                form.AutoSize = false;
            }
            if (!form.AutoSize)
            {
                if (form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    // enforce min size
                    if (bounds.Width < 100)
                    {
                        bounds.Width = 100;
                    }
                    if (bounds.Height < 100)
                    {
                        bounds.Height = 100;
                    }

                    // enforce max size
                    if (bounds.Width > screenArea.Width)
                    {
                        bounds.Width = screenArea.Width;
                    }
                    if (bounds.Height > screenArea.Height)
                    {
                        bounds.Height = screenArea.Height;
                    }
                }
            }

            // constrain movement
            if (bounds.Right > screenArea.Right)
            {
                bounds.X -= bounds.Right - screenArea.Right;
            }
            if (bounds.Bottom > screenArea.Bottom)
            {
                bounds.Y -= bounds.Bottom - screenArea.Bottom;
            }
            if (bounds.Left < screenArea.Left)
            {
                bounds.X += screenArea.Left - bounds.Left;
            }
            if (bounds.Top < screenArea.Top)
            {
                bounds.Y += screenArea.Top - bounds.Top;
            }

            form.Bounds = bounds;
            form.WindowState = SaneState(form, state);
            if (formAutoSize && !form.AutoSize)
            {
                new DialogResizeStopper(form);
            }
        }

        /// <summary>
        /// Minimized is never restored, and Maximized is used only when the form allows maximizing.
        /// </summary>
        static FormWindowState SaneState(Form form, FormWindowState state)
        {
            return
                state == FormWindowState.Maximized && form.MaximizeBox ? state : FormWindowState.Normal;
        }
    }

    /// <summary>
    /// Used to push back resize events that would change the bounds of the form
    /// </summary>
    public class DialogResizeStopper
    {
        /// <summary>
        /// Remembers the bounds from when a user resize begins and puts them back when it ends, so
        /// the user cannot change the size.
        /// </summary>
        Rectangle bounds;
        readonly Form form;

        public DialogResizeStopper(Form form)
        {
            this.form = form;
            form.ResizeBegin += OnResizeBegin;
            form.ResizeEnd += OnResizeEnd;
        }

        void OnResizeEnd(object sender, System.EventArgs e)
        {
            form.Bounds = bounds;
        }

        void OnResizeBegin(object sender, System.EventArgs e)
        {
            bounds = form.Bounds;
        }
    }
}
