using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Data.Common;
using NetLoc;

namespace HelpSystem
{
	/// <summary>
	/// Keeps a DataTable synchronized with its source in a database
	/// </summary>
	internal class DataTableSynchronizer
	{
		private DataTable table;
		private string selectSQL;
		private string connectionString;
		private DbProviderFactory provider;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataTableSynchronizer"/> class.
		/// </summary>
		public DataTableSynchronizer(DataTable table, string selectSQL, string connectionString, DbProviderFactory provider)
		{
			this.table = table;
			this.selectSQL = selectSQL;
			this.connectionString = connectionString;
			this.provider = provider;
		}

		/// <summary>
		/// Syncronizes changes in the table to and/or from the server
		/// </summary>
		public void SyncTable(bool sendChanges, bool receiveChanges)
		{
			// If a receive changes thread is running, kill it
			Thread receiveThread = backgroundReceiveThread;
			// Stop any running background receive and drop a result it has already stored.
			// Otherwise a later ProcessBackgroundReceiveChanges would merge data older than this
			// sync.
			if (receiveThread != null && receiveThread.IsAlive)
				receiveThread.Abort();
			backgroundRemoteData = null;

			// First receive any changes from the server (if requested)
			if (receiveChanges)
				RefreshTable(LoadRemoteData(), table);

			// Then send local changes to the server (if requested)
			if (sendChanges)
			{
				DbDataAdapter dataAdapter = provider.CreateDataAdapter();
				using (DbConnection connection = provider.CreateConnection())
				{
					connection.ConnectionString = connectionString;
					connection.Open();

					DbCommand command = provider.CreateCommand();
					command.CommandText = selectSQL;
					command.CommandType = CommandType.Text;
					command.Connection = connection;

					dataAdapter.SelectCommand = command;
					// Up to 100 rows go to the server per round trip. The first failing row
					// throws, and the rows after it are not sent.
					dataAdapter.UpdateBatchSize = 100;
					dataAdapter.ContinueUpdateOnError = false;

					// The command builder generates the insert, update and delete commands from
					// selectSQL. The select must therefore return the table's key columns.
					DbCommandBuilder commandBuilder = provider.CreateCommandBuilder();
					commandBuilder.DataAdapter = dataAdapter;

					dataAdapter.Update(table);
				}
			}
		}

		/// <summary>
		/// Performs a receive changes operation in the background so that queries can be performed
		/// before the previously loaded data is locally invalidated
		/// </summary>
		public void StartBackgroundReceiveChanges()
		{
			// If we're already in the middle of a receive, no action needed
			if (backgroundReceiveThread != null) return;

			// Should never be called if there's still unprocessed remote data, 
			// but to be sure:
			backgroundRemoteData = null;

			// Start the receiver in the background
			backgroundReceiveThread = new Thread(BackgroundReceiveChangesWorker);
			backgroundReceiveThread.IsBackground = true;
			backgroundReceiveThread.Start();
		}

		/// <summary>
		/// If a background refresh is in progress and a new refresh is available,
		/// merges in the changes to the local data
		/// </summary>
		/// <returns></returns>
		public bool ProcessBackgroundReceiveChanges()
		{
			// True only when a finished background result was waiting. Each result is merged once
			// and then discarded.
			if (backgroundRemoteData != null)
			{
				RefreshTable(backgroundRemoteData, table);
				backgroundRemoteData = null;
				return true;
			}
			return false;
		}

		private Thread backgroundReceiveThread;
		/// <summary>
		/// Volatile because the worker thread writes it and the caller's thread reads it.
		/// </summary>
		private volatile DataTable backgroundRemoteData;
		
		private void BackgroundReceiveChangesWorker()
		{
			try
			{
				// get the latest values, but don't overwrite our local changes yet
				backgroundRemoteData = LoadRemoteData();
			}
			catch (Exception)
			{
				// ignore any failures - we haven't modified the table yet. 
				// Checking again may work.
			}
			finally
			{
				// Cleared even on failure, so the next StartBackgroundReceiveChanges can start a
				// new worker.
				backgroundReceiveThread = null;
			}
		}


		/// <summary>
		/// Gets the latest data from the server into a new DataTable
		/// </summary>
		/// <returns></returns>
		private DataTable LoadRemoteData()
		{
			// get the latest values into a separate data table, but don't overwrite ours yet
			using (DbConnection connection = provider.CreateConnection())
			{
				connection.ConnectionString = connectionString;
				connection.Open();

				DbCommand command = provider.CreateCommand();
				command.CommandText = this.selectSQL;
				command.CommandType = CommandType.Text;
				command.Connection = connection;

				DbDataReader reader = command.ExecuteReader();
				DataTable remoteDataTable = new DataTable();
				remoteDataTable.Load(reader);
				return remoteDataTable;
			}
		}

		/// <summary>
		/// Merges changes from remote data into local data 
		/// </summary>
		private static void RefreshTable(DataTable remoteData, DataTable localData)
		{
			// get potentially conflicting rows into an array before refreshing the table
			// (because the row primary key may have to be changed)
			DataRow[] rows = new DataRow[localData.Rows.Count];
			// Copy the rows first, because rows are removed inside the loop below and a collection
			// cannot change while it is being enumerated.
			localData.Rows.CopyTo(rows, 0);

			// update the remoteData table schema, as needed (remote table might not have primary key)
			if (remoteData.PrimaryKey.Length == 0)
			{
				// Rows.Find needs a primary key. The local key is copied onto the remote table by
				// column name, so the local table must have a key and the remote table must have
				// those columns.
				DataColumn[] columns = new DataColumn[localData.PrimaryKey.Length];
				for (int i = 0; i < localData.PrimaryKey.Length; i++)
					columns[i] = remoteData.Columns[localData.PrimaryKey[i].ColumnName];
				remoteData.PrimaryKey = columns;
			}

			// for any unchanged or deleted rows that don't exist on the server, remove them locally
			foreach (DataRow row in rows)
			{
				// Added and modified rows are kept even when the server lacks them, so local edits
				// survive the refresh.
				if (row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Deleted)
				{
					DataRow remoteRow = remoteData.Rows.Find(GetPrimaryKey(row));
					if (remoteRow == null)
						localData.Rows.Remove(row);
				}
			}

			// load new rows from the server, preserving local changes
			localData.Load(remoteData.CreateDataReader(), LoadOption.PreserveChanges);
		}

		/// <summary>
		/// Gets the value of the primary key columns for a row as an array of objects
		/// </summary>
		private static object[] GetPrimaryKey(DataRow row)
		{
			DataColumn[] primaryKeyColumns = row.Table.PrimaryKey;
			object[] primaryKeyValues = new object[primaryKeyColumns.Length];

			// A deleted row has no current version, so its key can only be read from the original
			// values.
			if (row.RowState == DataRowState.Deleted)
			{
				for (int i = 0; i < primaryKeyColumns.Length; i++)
					primaryKeyValues[i] = row[primaryKeyColumns[i], DataRowVersion.Original];
			}
			else
			{
				for (int i = 0; i < primaryKeyColumns.Length; i++)
					primaryKeyValues[i] = row[primaryKeyColumns[i]];
			}
			return primaryKeyValues;
		}
	}
}
