/*
 * Keeps usage counts keyed by a string built from application, user, item type, item name and
 * action. ItemMap is the working store. Items exists for XML serialization: it returns a snapshot
 * of the map, and setting it rebuilds the map, so among items with the same key the last one wins.
 * RecordUse adds a new item with count 1 or increments the count of an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utilities;

namespace Synozo
{
	public class UsageData
	{
		[XmlElement("Use")]
		public UsageDataItem[] Items
		{
			get
			{
				return this.ItemMap.Values.ToArray();
			}
			set
			{
				this.ItemMap.Clear();
				if (value != null)
				{
					foreach (UsageDataItem item in value)
						this.ItemMap[item.Key] = item;
				}
			}
		}

		[XmlIgnore]
		public Dictionary<string, UsageDataItem> ItemMap = new Dictionary<string, UsageDataItem>();
		
		public void RecordUse(string application, string username, string type, string name, string action)
		{
			var item = new UsageDataItem()
			{
				Id = Guid.NewGuid(),
				Application = application,
				Username = username,
				ItemType = type,
				ItemName = name,
				ItemAction = action,
				Count = 1
			};
			
			UsageDataItem oldItem;
			// A repeated use keeps the first item's Id and discards the new Guid.
			if (this.ItemMap.TryGetValue(item.Key, out oldItem))
				oldItem.Count++;
			else
				this.ItemMap[item.Key] = item;
		}
	}

	public class UsageDataItem
	{
		public Guid Id;
		public string Application;
		public string Username;
		public string ItemType;
		public string ItemName;
		public string ItemAction;
		public int Count;
		[XmlIgnore]
		public string Key
		{
			get
			{
				// For example, "App", "bob", "Button", "Main.uiOk" and "Click" give
				// "[App][bob][Button][Main.uiOk][Click]"; null fields become empty brackets.
				return String.Format("[{0}][{1}][{2}][{3}][{4}]", this.Application, this.Username, this.ItemType, this.ItemName, this.ItemAction);
			}
		}
	}
}
