/*
 * A grid combo-box column for enum-typed properties that lists every enum value under its
 * localized label. Call LateSetup after ValueType is set and the column is in a grid, since it
 * checks ValueType and measures with the grid's graphics. By reflection it builds a BindingList of
 * LocalizedEnum<T> wrappers, binding Label for display and Code as the cell value. It then sets a
 * minimum width from the widest label.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using NetLoc;

namespace Synozo
{
	public class SimpleGridEnumComboColumn : DataGridViewComboBoxColumn, ISimpleGridColumn
	{
		private Type tEnum;
		private Type tItem;
		private Type tItems;

		public class LocalizedEnum<T>
		{
			private T code;                 // the enumerated value.
			private string identifier;      // programmer's name for it
			private LocKey locKey;          // NetLoc object identifier
			private string label;           // The localized display name

			public LocalizedEnum(T enumValue)
			{
				Enum eVal = enumValue as Enum;
				code = enumValue;
				identifier = enumValue.ToString();
				if (eVal == null)
				{
					throw new ApplicationException(
						"Programmer error: Expected an enumerated type to initialize this class.");
				}
				// The label is looked up once here and stored, so ToString returns this same text
				// afterwards.
				locKey = Localizer.EnumToLok(eVal);
				label = Localizer.Str(locKey);
			}

			public override string ToString()
			{
				return Label;
			}

			public T Code
			{
				get { return code; }
			}

			public string Identifier
			{
				get { return identifier; }
			}

			public string Label
			{
				get { return label; }
			}
		}

		public void LateSetup()
		{
			if (!ValueType.IsEnum)
			{
				throw new ApplicationException(
					"Programmer error: this column only works for enumerated properties.");
			}

			SetupComboItems();
			SetupColumnWidth();
		}

		private void SetupComboItems()
		{
			tEnum = ValueType;
			Type LocalizedEnumType = typeof(LocalizedEnum<>);
			// Example: for enum E, tItem is LocalizedEnum<E> and tItems is
			// BindingList<LocalizedEnum<E>>, so Code has type E and matches the cell's value.
			tItem = LocalizedEnumType.MakeGenericType(tEnum);

			Type BindingListType = typeof(BindingList<>);
			tItems = BindingListType.MakeGenericType(tItem);

			DisplayMember = "Label";
			ValueMember = "Code";
			IBindingList bList = (IBindingList)Activator.CreateInstance(tItems);
			foreach (Enum value in Enum.GetValues(tEnum))
			{
				// Each boxed value goes to the constructor taking T.
				bList.Add(Activator.CreateInstance(tItem, value));
			}
			DataSource = bList;
		}

		private void SetupColumnWidth()
		{
			int maxWidth = 0;
			int itemWidth = 0;

			using (Graphics g = this.DataGridView.CreateGraphics())
			{
				foreach (Object item in (System.Collections.IEnumerable)DataSource)
				{
					SizeF textSize = g.MeasureString(item.ToString(), HeaderCell.InheritedStyle.Font);
					itemWidth = (int)textSize.Width;
					maxWidth = (itemWidth > maxWidth ? itemWidth : maxWidth);
				}
			}
			// Experimentally, width of the drop-down arrow button is 16.
			// Here, we just allow a little extra space for good measure.
			int extraWidth = 30;
			// Example: a widest label of 84.6 pixels truncates to 84, giving a minimum width of
			// 114.
			maxWidth += extraWidth;
			MinimumWidth = maxWidth;
		}
	}
}
