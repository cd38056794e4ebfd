using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Utilities;

namespace Synozo
{
	/// <summary>
	/// Chooses an ordered list of projects from those offered: the chosen ones on the right, in
	/// the order they are added (and moved up or down). Named selections are kept in the user's
	/// settings (SavedScrTextLists) and saved, chosen and deleted in the box at the top.
	/// </summary>
	[WMClass("synozo", "Synozo")]
	public class ScrTextListSelectionForm : Form
	{
		private readonly List<ScrText> available;
		private readonly SavedScrTextLists savedLists = GetSavedLists();
		private readonly SettingSaverControl uiSaved;
		private readonly ListBox uiAvailable;
		private readonly ListBox uiSelected;

		public ScrTextListSelectionForm(IEnumerable<ScrText> available, IEnumerable<ScrText> selected)
		{
			this.available = available.ToList();
			Name = "ScrTextListSelectionForm";
			Text = "Select Projects";
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(470, 340);

			uiSaved = new SettingSaverControl { Name = "uiSaved", Location = new Point(10, 8), Width = 250, AutoSize = false };
			uiSaved.ItemSelected += (s, e) => ShowSavedList(uiSaved.CurrentItem as SavedScrTextList);
			uiSaved.ItemSave += (s, e) => SaveList(uiSaved.CurrentItemName);
			uiAvailable = new ListBox { Name = "uiAvailable", Location = new Point(10, 44), Size = new Size(180, 250), IntegralHeight = false, SelectionMode = SelectionMode.MultiExtended };
			uiSelected = new ListBox { Name = "uiSelected", Location = new Point(280, 44), Size = new Size(180, 250), IntegralHeight = false, SelectionMode = SelectionMode.MultiExtended };
			uiAvailable.DoubleClick += (s, e) => AddChosen();
			uiSelected.DoubleClick += (s, e) => RemoveChosen();
			Button uiAdd = new Button { Name = "uiAdd", Text = "Add >", Location = new Point(197, 60), Width = 76 };
			Button uiRemove = new Button { Name = "uiRemove", Text = "< Remove", Location = new Point(197, 90), Width = 76 };
			Button uiUp = new Button { Name = "uiUp", Text = "Move Up", Location = new Point(197, 140), Width = 76 };
			Button uiDown = new Button { Name = "uiDown", Text = "Move Down", Location = new Point(197, 170), Width = 76 };
			uiAdd.Click += (s, e) => AddChosen();
			uiRemove.Click += (s, e) => RemoveChosen();
			uiUp.Click += (s, e) => MoveChosen(-1);
			uiDown.Click += (s, e) => MoveChosen(1);
			Button uiOk = new Button { Name = "uiOk", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(300, 305) };
			Button uiCancel = new Button { Name = "uiCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(385, 305) };
			Controls.AddRange(new Control[] { uiSaved, uiAvailable, uiSelected, uiAdd, uiRemove, uiUp, uiDown, uiOk, uiCancel });
			AcceptButton = uiOk;
			CancelButton = uiCancel;
			Localizer.Ctrl(this);

			foreach (ScrText scrText in selected)
				uiSelected.Items.Add(scrText.Name);
			RefreshAvailable();
			uiSaved.Setup(savedLists);
			// The saved selections are kept however the form closes (they are not the selection).
			FormClosed += (s, e) => Memento.Set(typeof(ScrTextListSelectionForm), savedLists);
		}

		/// <summary>The chosen projects, in order.</summary>
		public List<ScrText> Selections
		{
			get { return SelectionNames.Select(name => available.First(t => t.Name == name)).ToList(); }
		}

		/// <summary>The names of the chosen projects, in order.</summary>
		public List<string> SelectionNames
		{
			get { return uiSelected.Items.Cast<string>().ToList(); }
		}

		/// <summary>The named selections the user saved.</summary>
		public static List<SavedScrTextList> GetSavedScrTextLists()
		{
			return GetSavedLists();
		}

		private static SavedScrTextLists GetSavedLists()
		{
			return Memento.Get<SavedScrTextLists>(typeof(ScrTextListSelectionForm));
		}

		/// <summary>The offered projects not chosen yet, in the order given.</summary>
		private void RefreshAvailable()
		{
			uiAvailable.Items.Clear();
			foreach (ScrText scrText in available)
			{
				if (!uiSelected.Items.Contains(scrText.Name))
					uiAvailable.Items.Add(scrText.Name);
			}
		}

		private void AddChosen()
		{
			foreach (string name in uiAvailable.SelectedItems.Cast<string>().ToList())
				uiSelected.Items.Add(name);
			RefreshAvailable();
		}

		private void RemoveChosen()
		{
			foreach (string name in uiSelected.SelectedItems.Cast<string>().ToList())
				uiSelected.Items.Remove(name);
			RefreshAvailable();
		}

		private void MoveChosen(int by)
		{
			int index = uiSelected.SelectedIndex;
			if (index < 0 || index + by < 0 || index + by >= uiSelected.Items.Count)
				return;
			object item = uiSelected.Items[index];
			uiSelected.Items.RemoveAt(index);
			uiSelected.Items.Insert(index + by, item);
			uiSelected.SelectedIndex = index + by;
		}

		/// <summary>A saved selection becomes the selection (its projects that are offered).</summary>
		private void ShowSavedList(SavedScrTextList list)
		{
			if (list == null)
				return;
			uiSelected.Items.Clear();
			foreach (string name in list.ScrTextNames.Where(name => available.Any(t => t.Name == name)))
				uiSelected.Items.Add(name);
			RefreshAvailable();
		}

		/// <summary>Saves the selection under the name typed, replacing a selection of that name.</summary>
		private void SaveList(string name)
		{
			savedLists.RemoveAll(list => list.Name == name);
			savedLists.Add(new SavedScrTextList { Name = name, ScrTextNames = SelectionNames });
		}
	}
}
