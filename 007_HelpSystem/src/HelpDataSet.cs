/*
 * A typed DataSet of help topics, built in code. The HelpItems table declares its columns and
 * primary key in its constructor. Overriding GetRowType and NewRowFromBuilder makes every row it
 * creates a HelpItemsRow, so the casts in FindById, NewHelpItemsRow and the enumerator hold. Rows
 * expose each column as a typed property.
 */
using System;
using System.Collections;
using System.Data;

namespace HelpSystem
{
	/// <summary>
	/// The help topics: one table, HelpItems, keyed by Id, read and written as a DiffGram (so row
	/// states and original values survive for syncing). A topic's translations share its
	/// TranslationLink; Answer holds the topic's wiki markup.
	/// </summary>
	public class HelpDataSet : DataSet
	{
		public HelpDataSet()
		{
			DataSetName = "HelpDataSet";
			Tables.Add(new HelpItemsDataTable());
		}

		public HelpItemsDataTable HelpItems
		{
			// Looked up by the table name given in the HelpItemsDataTable constructor.
			get { return (HelpItemsDataTable)Tables["HelpItems"]; }
		}

		public class HelpItemsDataTable : DataTable, IEnumerable
		{
			public HelpItemsDataTable()
				: base("HelpItems")
			{
				// Id may never be null and becomes the primary key, so a second row with the same
				// Id is refused.
				DataColumn id = Columns.Add("Id", typeof(string));
				id.AllowDBNull = false;
				// Text columns default to empty, so a new topic can be searched before every field
				// is filled.
				foreach (string name in new[] { "Application", "Language", "TranslationLink", "Question", "Answer", "Keywords", "Tags", "CreatedBy", "ModifiedBy" })
					Columns.Add(name, typeof(string)).DefaultValue = "";
				// Both dates are kept as UTC; they have no default, so a new row holds DBNull
				// until they are set.
				Columns.Add("CreatedOn", typeof(DateTime)).DateTimeMode = DataSetDateTime.Utc;
				Columns.Add("ModifiedOn", typeof(DateTime)).DateTimeMode = DataSetDateTime.Utc;
				PrimaryKey = new[] { id };
			}

			public HelpItemsRow FindById(string id)
			{
				// Rows.Find searches by the primary key and returns null when no row has that Id.
				return (HelpItemsRow)Rows.Find(id);
			}

			public HelpItemsRow NewHelpItemsRow()
			{
				return (HelpItemsRow)NewRow();
			}

			protected override Type GetRowType()
			{
				return typeof(HelpItemsRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new HelpItemsRow(builder);
			}

			/// <summary>
			/// foreach over the table yields its rows, each of them a HelpItemsRow.
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				return Rows.GetEnumerator();
			}
		}

		public class HelpItemsRow : DataRow
		{
			internal HelpItemsRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string Id
			{
				// The string getters throw on DBNull; new rows avoid this for the text columns
				// through their empty defaults.
				get { return (string)this["Id"]; }
				set { this["Id"] = value; }
			}

			public string Application
			{
				get { return (string)this["Application"]; }
				set { this["Application"] = value; }
			}

			public string Language
			{
				get { return (string)this["Language"]; }
				set { this["Language"] = value; }
			}

			public string TranslationLink
			{
				get { return (string)this["TranslationLink"]; }
				set { this["TranslationLink"] = value; }
			}

			public string Question
			{
				get { return (string)this["Question"]; }
				set { this["Question"] = value; }
			}

			public string Answer
			{
				get { return (string)this["Answer"]; }
				set { this["Answer"] = value; }
			}

			public string Keywords
			{
				get { return (string)this["Keywords"]; }
				set { this["Keywords"] = value; }
			}

			public string Tags
			{
				get { return (string)this["Tags"]; }
				set { this["Tags"] = value; }
			}

			public string CreatedBy
			{
				get { return (string)this["CreatedBy"]; }
				set { this["CreatedBy"] = value; }
			}

			public DateTime CreatedOn
			{
				// Casting DBNull to DateTime throws, so call IsCreatedOnNull first on a row whose
				// date may be unset; the same holds for ModifiedOn.
				get { return (DateTime)this["CreatedOn"]; }
				set { this["CreatedOn"] = value; }
			}

			public string ModifiedBy
			{
				get { return (string)this["ModifiedBy"]; }
				set { this["ModifiedBy"] = value; }
			}

			public DateTime ModifiedOn
			{
				get { return (DateTime)this["ModifiedOn"]; }
				set { this["ModifiedOn"] = value; }
			}

			public bool IsCreatedOnNull()
			{
				return IsNull("CreatedOn");
			}

			public bool IsModifiedOnNull()
			{
				return IsNull("ModifiedOn");
			}
		}
	}
}
