/*
 * A combo box with save and delete buttons that manages named items from a list the host passes to
 * Setup. The list is shared, not copied. Delete removes from it directly. Save only raises
 * ItemSave and then re-reads the list, so the host must add the item itself during that event.
 * Items are shown sorted by their ToString text, and that same text is how names are matched for
 * enabling Delete and for removal. When empty and unfocused, the box shows a gray placeholder, and
 * textEmpty lets CurrentItemName report an empty name instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetLoc;
using Synozo.SharedSettings;

namespace Synozo
{
	public class SettingSaverControl : UserControl
	{
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private ComboBox uiComboBox;
		private Button uiDelete;
		private Button uiSave;
		private ToolTip uiToolTip;

		public SettingSaverControl()
		{
			InitializeComponent();
			Localizer.Ctrl(this);
		}
        /// <summary>
        /// Shown in gray while the box is empty and unfocused; it is display text, never an item
        /// name.
        /// </summary>
        private string defaultText = Localizer.Str("Saved selections");
        /// <summary>
        /// True while the box holds only the placeholder; set on Leave and after a delete.
        /// </summary>
        private bool textEmpty = true;
        private IList items = new List<object>();
		public event CancelEventHandler ConfirmDelete;
		public event EventHandler ItemSelected;
		public event EventHandler ItemSave;

        public void Setup(IList items)
        {
            this.items = items;
            UpdateItems();
        }

        public string CurrentItemName
        {
            get
            {
                // Unfocused with the placeholder showing, Text would return the placeholder, so an
                // empty name is reported instead.
                if (!uiComboBox.Focused && textEmpty)
                {
                    return "";
                }
                return uiComboBox.Text;
            }
        }

		public object CurrentItem
		{
			get
			{
				return uiComboBox.SelectedItem;
			}
		}

        private void UpdateItems()
        {
			List<object> list = new List<object>();
			foreach (object item in items)
			{
				list.Add(item);
			}
			// Sorts a copy, leaving the host's list order untouched; e.g. items "Mark" and "John"
			// appear as "John", "Mark".
			list.Sort(delegate(object a, object b) 
			{
				return a.ToString().CompareTo(b.ToString());
			});

			uiComboBox.Items.Clear();
			foreach(object item in list)
			{
				uiComboBox.Items.Add(item);
			}

            UpdateUI();
        }

        private void UpdateUI()
        {
            // Save needs a non-empty name; Delete below needs an exact text match with an existing
            // item.
            uiSave.Enabled = CurrentItemName != "";

            bool found = false;
            foreach (object item in items)
            {
                if (item.ToString() == CurrentItemName)
                {
                    found = true;
                }
            }

            uiDelete.Enabled = found;
        }

        private void uiComboBox_Enter(object sender, EventArgs e)
        {
            if (textEmpty)
            {
                uiComboBox.Text = "";
                uiComboBox.ForeColor = Color.Black;
            }
        }

        private void uiComboBox_Leave(object sender, EventArgs e)
        {
            textEmpty = uiComboBox.Text == "";
            if (textEmpty)
            {
                uiComboBox.Text = defaultText;
                uiComboBox.ForeColor = Color.Gray;
            }
        }

        private void SettingSaverControl_Load(object sender, EventArgs e)
        {
            uiComboBox.Text = defaultText;
            uiComboBox.ForeColor = Color.Gray;
        }

        private void uiDelete_Click(object sender, EventArgs e)
        {
			CancelEventArgs args = new CancelEventArgs();
			if (ConfirmDelete != null)
			{
				ConfirmDelete(this, args);
			}
			if (args.Cancel)
			{
				return;
			}

            // Stops at the first match, and the break also keeps the foreach from continuing over
            // a list just modified.
            foreach (object item in items)
            {
                if (item.ToString() == uiComboBox.Text)
                {
                    items.Remove(item);
                    break;
                }
            }

            // Blanking the text makes CurrentItemName empty, so UpdateItems disables both buttons.
            uiComboBox.Text = "";
            textEmpty = true;
            UpdateItems();
        }

        private void uiComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, EventArgs.Empty);
            }
            UpdateUI();
        }

        private void uiComboBox_TextUpdate(object sender, EventArgs e)
        {
            if (uiComboBox.DroppedDown)
            {
                uiComboBox.DroppedDown = false;
            }
            UpdateUI();
        }

        private void uiSave_Click(object sender, EventArgs e)
        {
			// Handlers read CurrentItemName and update the shared list here, before UpdateItems
			// re-reads it.
			if (ItemSave != null)
			{
				ItemSave(this, EventArgs.Empty);
			}
            UpdateItems();
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingSaverControl));
			tableLayoutPanel1 = new TableLayoutPanel();
			uiComboBox = new ComboBox();
			uiDelete = new Button();
			uiSave = new Button();
			uiToolTip = new ToolTip(components);
			tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.ColumnCount = 3;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.Controls.Add(uiComboBox, 0, 0);
			tableLayoutPanel1.Controls.Add(uiDelete, 2, 0);
			tableLayoutPanel1.Controls.Add(uiSave, 1, 0);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.Size = new Size(176, 28);
			tableLayoutPanel1.TabIndex = 0;
			// 
			// uiComboBox
			// 
			uiComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			uiComboBox.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			uiComboBox.FormattingEnabled = true;
			uiComboBox.Location = new Point(3, 4);
			uiComboBox.Name = "uiComboBox";
			uiComboBox.Size = new Size(122, 20);
			uiComboBox.TabIndex = 0;
			uiComboBox.SelectedIndexChanged += new EventHandler(uiComboBox_SelectedIndexChanged);
			uiComboBox.Leave += new EventHandler(uiComboBox_Leave);
			uiComboBox.Enter += new EventHandler(uiComboBox_Enter);
			uiComboBox.TextUpdate += new EventHandler(uiComboBox_TextUpdate);
			// 
			// uiDelete
			// 
			uiDelete.Anchor = AnchorStyles.Left;
			uiDelete.AutoSize = true;
			uiDelete.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			uiDelete.Image = ((Image)(resources.GetObject("uiDelete.Image")));
			uiDelete.Location = new Point(153, 3);
			uiDelete.Margin = new Padding(1, 3, 1, 3);
			uiDelete.Name = "uiDelete";
			uiDelete.Size = new Size(22, 22);
			uiDelete.TabIndex = 1;
			uiToolTip.SetToolTip(uiDelete, "Delete selected settings");
			uiDelete.UseVisualStyleBackColor = true;
			uiDelete.Click += new EventHandler(uiDelete_Click);
			// 
			// uiSave
			// 
			uiSave.Anchor = AnchorStyles.Left;
			uiSave.AutoSize = true;
			uiSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			uiSave.Image = ((Image)(resources.GetObject("uiSave.Image")));
			uiSave.Location = new Point(129, 3);
			uiSave.Margin = new Padding(1, 3, 1, 3);
			uiSave.Name = "uiSave";
			uiSave.Size = new Size(22, 22);
			uiSave.TabIndex = 2;
			uiToolTip.SetToolTip(uiSave, "Save current settings as name in dropdown box");
			uiSave.UseVisualStyleBackColor = true;
			uiSave.Click += new EventHandler(uiSave_Click);
			// 
			// SettingSaverControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(tableLayoutPanel1);
			this.Name = "SettingSaverControl";
			this.Size = new Size(176, 28);
			this.Load += new EventHandler(SettingSaverControl_Load);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    }
}
