/*
 * Collects usage events from the localizer's controls and from help, keeps them in a UsageData
 * persisted to an XML file, and uploads them to a SQL database. The constructor hooks the events,
 * loads the saved data, and arranges for it to be saved when the application exits. Track records
 * under a non-blocking lock on the data, so an event that arrives while SaveData or UploadData
 * holds that lock is traced but not counted. UploadData sends each item, then removes the items it
 * sent and saves what is left. The static Default instance serves TrackUsage, which does nothing
 * while Default is null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Utilities;

namespace Synozo
{
	public class UsageTracker
	{
		static public UsageTracker Default;

		public UsageTracker(string application, Localizer localizer, HelpManager helpManager, string usageDataPath)
		{
			this.application = application;
			this.usageDataPath = usageDataPath;
			if (localizer != null)
				localizer.ControlLocalized += localizer_ControlLocalized;
			if (helpManager != null)
			{
				helpManager.HelpItemOpened += helpManager_HelpItemOpened;
				helpManager.HelpSearched += helpManager_HelpSearched;
			}
			try
			{
				// Any failure to read the file leaves usageData null, so tracking starts from
				// empty data.
				usageData = Memento.GetXml<UsageData>(usageDataPath);
			}
			catch (Exception)
			{
			}
			if (usageData == null)
				usageData = new UsageData();
			Application.ApplicationExit += Application_ApplicationExit;
		}

		void helpManager_HelpSearched(object sender, HelpSearchedEventArgs e)
		{
			Track(SynozoUser.UserName, "Help", e.SearchString, "Search");
		}

		void helpManager_HelpItemOpened(object sender, HelpItemOpenedEventArgs e)
		{
			Track(SynozoUser.UserName, "HelpItem", e.Id, "Opened");
		}

		void Application_ApplicationExit(object sender, EventArgs e)
		{
			SaveData();
		}

		static public void TrackUsage(string itemType, string itemName, string itemAction)
		{
			if (UsageTracker.Default != null)
				UsageTracker.Default.Track(SynozoUser.UserName, itemType, itemName, itemAction);
		}

		public void SaveData()
		{
			// SaveData is also called from Track and UploadData while they hold this lock; Monitor
			// is reentrant, so the nested lock does not block.
			lock (usageData)
			{
				try
				{
					Memento.SetXml(usageData, usageDataPath);
				}
				catch (Exception ex)
				{
					Trace.TraceWarning("UsageTracker.SaveData:" + ex.Message);
				}
			}
		}

		public bool UploadData()
		{
			// While the internet is disabled, nothing is sent and the local data stays unchanged.
			if (InternetDisabler.Active)
				return false;
			lock (usageData)
			{
				var idsToRemove = new List<string>();
				try
				{
					// The login comes from the program's settings, not from the program itself.
					using (var connection = new SqlConnection(ConfigurationManager.AppSettings["UsageDbConnection"]))
					{
						connection.Open();
						var clicks = new SqlCommand(@"SELECT Id FROM UsageData 
                            WHERE Application = @Application AND Username = @Username AND ItemType = @ItemType 
                            AND ItemName = @ItemName AND ItemAction = @ItemAction", connection);
						var update = new SqlCommand(@"UPDATE UsageData SET Count = Count + @Count 
                            WHERE Id = @Id", connection);
						var insert = new SqlCommand(@"INSERT INTO UsageData (Id, Application, Username, ItemType, ItemName, ItemAction, Count)
                        VALUES (@Id, @Application, @Username, @ItemType, @ItemName, @ItemAction, @Count)", connection);

						// Each local item is matched to a server row by its five key fields. With
						// no match, a row is inserted with the local Id and Count; otherwise the
						// local Count is added to the row's Count, so a local 3 and a server 10
						// give 13.
						foreach (var item in usageData.Items)
						{
							clicks.Parameters.Clear();
							clicks.Parameters.Add(new SqlParameter("Application", item.Application));
							clicks.Parameters.Add(new SqlParameter("Username", item.Username));
							clicks.Parameters.Add(new SqlParameter("ItemType", item.ItemType));
							clicks.Parameters.Add(new SqlParameter("ItemName", item.ItemName));
							clicks.Parameters.Add(new SqlParameter("ItemAction", item.ItemAction));
							var id = clicks.ExecuteScalar();
							if (id == null)
							{
								insert.Parameters.Clear();
								insert.Parameters.Add(new SqlParameter("Id", item.Id));
								insert.Parameters.Add(new SqlParameter("Application", item.Application));
								insert.Parameters.Add(new SqlParameter("Username", item.Username));
								insert.Parameters.Add(new SqlParameter("ItemType", item.ItemType));
								insert.Parameters.Add(new SqlParameter("ItemName", item.ItemName));
								insert.Parameters.Add(new SqlParameter("ItemAction", item.ItemAction));
								insert.Parameters.Add(new SqlParameter("Count", item.Count));
								// A primary-key violation counts the item as sent. Any other
								// SqlException ends the loop through the outer catch.
								try
								{
									insert.ExecuteNonQuery();
								}
								catch (SqlException e)
								{
									// A race condition in RecordUse() might cause the same item to be POSTed twice.
									if (!e.Message.Contains("PK_UsageData"))
										throw;
								}
							}
							else
							{
								update.Parameters.Clear();
								update.Parameters.Add(new SqlParameter("Id", id));
								update.Parameters.Add(new SqlParameter("Count", item.Count));
								var count = update.ExecuteNonQuery();
							}

							// Only items that reach this point are removed. If the upload fails
							// midway, the items already sent are dropped from the local data and
							// the rest stay for the next upload.
							idsToRemove.Add(item.Key);
						}
						return true;
					}
				}
				catch (Exception e)
				{
					Trace.TraceWarning("UsageTracker.UploadData:" + e.Message);
					return false;
				}
				finally
				{
					// Runs on success and on failure, so the saved file always matches the data
					// after the sent items are removed.
					foreach (var id in idsToRemove)
					{
						usageData.ItemMap.Remove(id);
					}
					SaveData();
				}
			}
		}

		private UsageData usageData;
		private string application;
		private string usageDataPath;
		/// <summary>
		/// Counts records since the last save; Track saves and resets it once it passes 20.
		/// </summary>
		private int unsavedCount;

		/// <summary>
		/// Every button, menu item and tool-strip button under the localized control is hooked to
		/// log a click named as the localized control's name plus the item's name, for example
		/// "MainForm.uiOk". Forms log when shown and when closed, and the close action carries the
		/// dialog result, for example "Closed_OK".
		/// </summary>
		void localizer_ControlLocalized(object sender, ControlLocalizedEventArgs e)
		{
			foreach (var c in Localizer.FindSubComponents(e.Control))
			{
				if (c is Button)
					(c as Button).Click += delegate(object sender2, EventArgs e2)
										{
											Track(SynozoUser.UserName, "Button", e.Control.Name + "." + (sender2 as Button).Name, "Click");
										};
				if (c is ToolStripMenuItem)
					(c as ToolStripMenuItem).Click += delegate(object sender2, EventArgs e2)
					{
						Track(SynozoUser.UserName, "Menu", e.Control.Name + "." + (sender2 as ToolStripMenuItem).Name, "Click");
					};
				if (c is ToolStripButton)
					(c as ToolStripButton).Click += delegate(object sender2, EventArgs e2)
					{
						Track(SynozoUser.UserName, "Button", e.Control.Name + "." + (sender2 as ToolStripButton).Name, "Click");
					};
				if (c is Form)
				{
					(c as Form).Shown += delegate(object sender2, EventArgs e2)
					{
						Track(SynozoUser.UserName, "Form", (sender2 as Form).Name, "Shown");
					};
					(c as Form).FormClosed += delegate(object sender2, FormClosedEventArgs e2)
					{
						Track(SynozoUser.UserName, "Form", (sender2 as Form).Name, "Closed_" + (sender2 as Form).DialogResult);
					};
				}
			}
		}

		private void Track(string username, string itemType, string itemName, string itemAction)
		{
			Trace.TraceInformation("Usage:  {0}:  {1}:  {2}", itemType, itemName, itemAction);

			// TryEnter does not wait, so the UI thread is never held up by a save or upload in
			// progress; the event is dropped instead.
			if (Monitor.TryEnter(usageData))
			{
				try
				{
					usageData.RecordUse(application, username, itemType, itemName, itemAction);
					unsavedCount++;

					// The 21st record since the last save triggers a save.
					if (unsavedCount > 20)
					{
						try
						{
							SaveData();
							unsavedCount = 0;
						}
						catch (Exception ex)
						{
							Trace.TraceError("UsageTracker.Save failed: {0}", ex.Message);
						}
					}
				}
				finally
				{
					Monitor.Exit(usageData);
				}
			}
		}
	}
}
