/*
 * Pairs an object shown to the user with an underlying value and a separate sort key, and keeps
 * lists of such pairs that fill or bind Windows Forms combo and list boxes. DisplayValue orders by
 * Sort, which defaults to the display object. DisplayValueList adds shorthand Add overloads,
 * linear lookups by object.Equals in either direction between display and value, and loaders for
 * several list controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Utilities
{
    public class DisplayValue : IComparable<DisplayValue>
    {
        public readonly IComparable Display;
        public readonly object Value;
        public readonly IComparable Sort;

        /// <summary>
        /// These two properties exist because data binding finds members by property name, not by
        /// the readonly fields; BindToComboBox names them as strings, so renaming them breaks the
        /// binding without a compile error.
        /// </summary>
        public string DisplayMember
        {
            get { return Display.ToString(); }
        }

        public object ValueMember
        {
            get { return Value; }
        }

        public DisplayValue(IComparable display, object value)
            : this(display, value, display)
        {
        }

        public DisplayValue(IComparable display, object value, IComparable sort)
        {
            Display = display;
            Value = value;
            Sort = sort;
        }

        public override string ToString()
        {
            return Display.ToString();
        }

        /// <summary>
        /// A null Sort orders before any non-null one, and two nulls compare equal; otherwise the
        /// result comes from Sort.CompareTo, so Sort 3 against Sort 5 gives a negative number.
        /// Other must itself be non-null.
        /// </summary>
        public int CompareTo(DisplayValue other)
        {
            if (Sort == null)
            {
                return other.Sort == null ? 0 : -1; // nulls go first, arbitrary others equal
            }
            return Sort.CompareTo(other.Sort);
        }
    }

    public class DisplayValueList : List<DisplayValue>
    {
        public DisplayValueList()
        {
        }

        public DisplayValueList(IEnumerable<DisplayValue> items)
            : base(items)
        {
        }

        public void Add(IComparable display, object value)
        {
            Add(new DisplayValue(display, value));
        }

        public void Add(IComparable display, object value, IComparable sort)
        {
            Add(new DisplayValue(display, value, sort));
        }

        /// <summary>
        /// Only the display objects go in, so the selected item is the display and DisplayToValue
        /// maps it back. Existing items are kept, unlike the ToolStripComboBox overload, which
        /// clears first.
        /// </summary>
        public void AddToComboBox(ComboBox comboBox)
        {
            foreach (var pair in this)
            {
                comboBox.Items.Add(pair.Display);
            }
        }

        /// <summary>
        /// The whole pair is added, so the list box shows ToString (the display text) while
        /// SelectedItem carries the value too.
        /// </summary>
        public void AddToListBox(ListBox listBox)
        {
            foreach (var pair in this)
            {
                listBox.Items.Add(pair);
            }
        }

        public void BindToComboBox(ComboBox comboBox)
        {
            comboBox.DataSource = this;
            comboBox.DisplayMember = "DisplayMember";
            comboBox.ValueMember = "ValueMember";
        }

        public void AddToComboBox(ToolStripComboBox comboBox)
        {
            comboBox.Items.Clear();
            foreach (var pair in this)
            {
                comboBox.Items.Add(pair.Display);
            }
        }

        /// <summary>
        /// Returns null when no entry matches; with duplicate values the first entry wins.
        /// </summary>
        public IComparable ValueToDisplay(object value)
        {
            var i = LookupValueIndex(value);
            return i == -1 ? null : this[i].Display;
        }

        public object DisplayToValue(object display)
        {
            var i = LookupDisplayIndex(display);
            return i == -1 ? null : this[i].Value;
        }

        public int LookupDisplayIndex(object display)
        {
            return FindIndex(dv => Equals(dv.Display, display));
        }

        public int LookupValueIndex(object value)
        {
            return FindIndex(dv => Equals(dv.Value, value));
        }

        /// <summary>
        /// Example: on an empty list, or when no entry's value equals the argument, defIndex is
        /// returned unchanged.
        /// </summary>
        public int LookupValueIndex(object value, int defIndex)
        {
            var i = FindIndex(dv => Equals(dv.Value, value));
            return i < 0 ? defIndex : i;
        }
    }
}
