using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Utilities;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// The properties of a figure: the seven fields of "\fig desc|file|size|loc|copy|caption|ref\fig*"
	/// (the text between the markers is the figure data this form loads and saves). The picture file
	/// is chosen from the project's figures folder.
	/// </summary>
	[WMClass("synozo", "Synozo")]
	public class FigurePropertiesForm : Form
	{
		private readonly ScrText scrText;
		private readonly TextBox uiFile = new TextBox { Name = "uiFile" };
		private readonly TextBox uiCaption = new TextBox { Name = "uiCaption" };
		private readonly TextBox uiDescription = new TextBox { Name = "uiDescription" };
		private readonly ComboBox uiSize = new ComboBox { Name = "uiSize" };
		private readonly TextBox uiLocation = new TextBox { Name = "uiLocation" };
		private readonly TextBox uiCopyright = new TextBox { Name = "uiCopyright" };
		private readonly TextBox uiReference = new TextBox { Name = "uiReference" };

		public FigurePropertiesForm(ScrText scrText)
		{
			this.scrText = scrText;
			Name = "FigurePropertiesForm";
			Text = "Figure Properties";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 250);
			uiSize.Items.AddRange(new object[] { "col", "span" });

			int y = 10;
			AddRow("&File:", uiFile, ref y);
			Button uiBrowse = new Button { Name = "uiBrowse", Text = "&Browse...", Location = new Point(330, 10 - 2), Width = 80 };
			uiFile.Width = 210;
			uiBrowse.Click += uiBrowse_Click;
			Controls.Add(uiBrowse);
			AddRow("&Caption:", uiCaption, ref y);
			AddRow("&Description:", uiDescription, ref y);
			AddRow("&Size:", uiSize, ref y);
			AddRow("&Location:", uiLocation, ref y);
			AddRow("C&opyright:", uiCopyright, ref y);
			AddRow("&Reference:", uiReference, ref y);

			Button uiOk = new Button { Name = "uiOk", Text = "OK", Location = new Point(250, y + 5), Width = 75 };
			Button uiCancel = new Button { Name = "uiCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(335, y + 5), Width = 75 };
			uiOk.Click += uiOk_Click;
			Controls.Add(uiOk);
			Controls.Add(uiCancel);
			AcceptButton = uiOk;
			CancelButton = uiCancel;
			Localizer.Ctrl(this);
		}

		private void AddRow(string label, Control field, ref int y)
		{
			Controls.Add(new Label { Text = label, Location = new Point(10, y + 3), AutoSize = true });
			field.Location = new Point(110, y);
			field.Width = 300;
			Controls.Add(field);
			y += 28;
		}

		/// <summary>
		/// Asks for a new figure at a reference. Returns its figure data, or null when cancelled.
		/// </summary>
		public static string CreateFigureData(ScrText scrText, VerseRef verseRef)
		{
			using (FigurePropertiesForm form = new FigurePropertiesForm(scrText))
			{
				form.LoadData("", verseRef);
				return form.ShowDialog() == DialogResult.OK ? form.SaveData() : null;
			}
		}

		/// <summary>
		/// Shows the fields of a figure's data; an empty size is "col" and an empty reference
		/// that of verseRef.
		/// </summary>
		public void LoadData(string figureData, VerseRef verseRef)
		{
			string[] fields = (figureData ?? "").Split('|');
			Array.Resize(ref fields, 7);
			fields = fields.Select(f => f ?? "").ToArray();
			uiDescription.Text = fields[0];
			uiFile.Text = fields[1];
			uiSize.Text = fields[2] == "" ? "col" : fields[2];
			uiLocation.Text = fields[3];
			uiCopyright.Text = fields[4];
			uiCaption.Text = fields[5];
			uiReference.Text = fields[6];
			if (uiReference.Text == "" && verseRef != null)
				uiReference.Text = verseRef.Chapter + scrText.ChapterVerseSeparator + verseRef.Verse;
		}

		/// <summary>The figure data of the fields ("|" is taken out of each).</summary>
		public string SaveData()
		{
			return string.Join("|", new Control[] { uiDescription, uiFile, uiSize, uiLocation, uiCopyright, uiCaption, uiReference }
				.Select(c => c.Text.Replace("|", "").Trim()).ToArray());
		}

		private void uiBrowse_Click(object sender, EventArgs e)
		{
			string figuresFolder = Path.Combine(scrText.Directory, "figures");
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = Localizer.Str("Choose a picture");
				dialog.Filter = Localizer.Str("Pictures") + "|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.JPG;*.PNG|" + Localizer.Str("All files") + "|*.*";
				if (Directory.Exists(figuresFolder))
					dialog.InitialDirectory = figuresFolder;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				// a picture in the figures folder is named by its file name alone
				string folder = Path.GetDirectoryName(dialog.FileName);
				uiFile.Text = string.Equals(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar),
					Path.GetFullPath(figuresFolder).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)
					? Path.GetFileName(dialog.FileName) : dialog.FileName;
			}
		}

		private void uiOk_Click(object sender, EventArgs e)
		{
			if (uiFile.Text.Trim() == "")
			{
				MessageBox.Show(this, Localizer.Str("Choose the picture file of the figure."), Localizer.Str("Synozo"));
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
