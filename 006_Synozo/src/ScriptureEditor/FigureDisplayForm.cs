/*
 * Shows a single figure file for a project in a small tool window. The public constructor stores
 * the project and file name and uses the name as the caption. The actual loading waits until the
 * form's Load event. There the project resolves the file path, and a missing file gives an error
 * and closes the form. A .jpg is shown in the picture box and the window is sized to it. Any other
 * file is loaded by URL into the HTML editor control. Both controls fill the form, and
 * BringToFront decides which one is visible.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Utilities;

namespace Synozo.ScriptureEditor
{
    #region FigureDisplayForm class

    [SuppressMessage("Gendarme.Rules.Performance", "AvoidRepetitiveCallsToPropertiesRule",
        Justification = "Reviewed; cleanest solution")]
    [WMClass("synozo", "Synozo")]
    public class FigureDisplayForm : Form
    {
        private readonly string fileName;
        private readonly ScrText scrText;
        IContainer components;
        private PictureBox uiPictureBox;
        private HtmlEditorAdaptor uiHtmlEditor;

        #region Constructors

        /// <summary>
        /// Builds and localizes the controls; the public constructor chains here before setting its
        /// own fields.
        /// </summary>
        private FigureDisplayForm()
        {
            InitializeComponent();
            Localizer.Ctrl(this);
        }

        /// <param name="fileName">file name (use absolute path if not in Figures project folder)</param>
        public FigureDisplayForm(ScrText scrText, string fileName) : this()
        {
            this.scrText = scrText;
            this.fileName = fileName;
            Text = fileName;
        }

        #endregion


        void FigureDisplayForm_Load(object sender, EventArgs e)
        {
            // Path resolution belongs to ScrText; the file name may be relative to the project's
            // figures or absolute.
            string path = scrText.GetFigureFilePath(fileName);

            if (!File.Exists(path))
            {
                MessageBox.Show(Localizer.Str("Figure image not found"), Localizer.Str("Synozo"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            // The extension check ignores case, so ".JPG" also takes the bitmap route.
            if (path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
            {
                var img = new Bitmap(path);
                // The window's client area is set to the image's pixel size.
                ClientSize = img.Size;
                uiPictureBox.Image = img;
                uiPictureBox.BringToFront();
            }
            else
            {
                // Non-JPEG files, such as other image types, are handed to the HTML view as a URI.
                uiHtmlEditor.LoadUrl(UriHelper.CreateUri(path).ToString());
                uiHtmlEditor.BringToFront();
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both controls dock to fill the form, so only the one last brought to front in the Load
        /// handler is seen.
        /// </summary>
        void InitializeComponent()
        {
            this.uiPictureBox = new PictureBox();
            this.uiHtmlEditor = new HtmlEditorAdaptor();
            ((ISupportInitialize)(this.uiPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // uiPictureBox
            // 
            this.uiPictureBox.Dock = DockStyle.Fill;
            this.uiPictureBox.Location = new Point(0, 0);
            this.uiPictureBox.Name = "uiPictureBox";
            this.uiPictureBox.Size = new Size(412, 421);
            this.uiPictureBox.TabIndex = 0;
            this.uiPictureBox.TabStop = false;
            // 
            // uiHtmlEditor
            // 
            this.uiHtmlEditor.DefaultComposeSettings.BackColor = Color.White;
            this.uiHtmlEditor.DefaultComposeSettings.DefaultFont = new Font("Arial", 10F);
            this.uiHtmlEditor.DefaultComposeSettings.Enabled = false;
            this.uiHtmlEditor.DefaultComposeSettings.ForeColor = Color.Black;
            this.uiHtmlEditor.DefaultPreamble = EncodingType.Utf8;
            this.uiHtmlEditor.Dock = DockStyle.Fill;
            this.uiHtmlEditor.DocumentEncoding = EncodingType.Utf16;
            this.uiHtmlEditor.Location = new Point(0, 0);
            this.uiHtmlEditor.Name = "uiHtmlEditor";
            this.uiHtmlEditor.SelectionAlignment = HorizontalAlignment.Left;
            this.uiHtmlEditor.SelectionBackColor = Color.Empty;
            this.uiHtmlEditor.SelectionBullets = false;
            this.uiHtmlEditor.SelectionFont = null;
            this.uiHtmlEditor.SelectionForeColor = Color.Empty;
            this.uiHtmlEditor.SelectionNumbering = false;
            this.uiHtmlEditor.Size = new Size(412, 421);
            this.uiHtmlEditor.TabIndex = 1;
            // 
            // FigureDisplayForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(412, 421);
            this.Controls.Add(this.uiHtmlEditor);
            this.Controls.Add(this.uiPictureBox);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "FigureDisplayForm";
            this.Text = "FigureDisplayForm";
            this.Load += FigureDisplayForm_Load;
            ((ISupportInitialize)(this.uiPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
    #endregion
}
