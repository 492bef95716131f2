using System;
using System.Collections.Generic;
using System.Reflection;
using EnvironmentVariables;
using Telerik.WinControls.UI;

namespace GuiTemplates.Utils
{
    /// <summary>
    /// Fills list controls from enums and item lists.
    /// </summary>
    public static class GuiUtil
    {
        /// <summary>
        /// Lists each value of the selected value's enum once (an alias spelling is left out),
        /// shown by its display name, with the enum value as Value, and selects the given value.
        /// </summary>
        public static void populateDropDownMenu(Enum selected, ref RadDropDownList dropDownList)
        {
            dropDownList.Items.Clear();
            HashSet<object> seen = new HashSet<object>();
            foreach (FieldInfo field in selected.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                object value = field.GetValue(null);
                if (!seen.Add(value))
                {
                    continue;
                }
                EnumPropertyDisplayName displayName = (EnumPropertyDisplayName)Attribute.GetCustomAttribute(field, typeof(EnumPropertyDisplayName));
                RadListDataItem item = new RadListDataItem(displayName != null ? displayName.DisplayName : field.Name, value);
                dropDownList.Items.Add(item);
                if (value.Equals(selected))
                {
                    dropDownList.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Replaces the suggestions of the box with the given items.
        /// </summary>
        public static void populateAutoCompleteBox(List<RadListDataItem> items, ref AutoCompleteBoxTemplate autoCompleteBox)
        {
            autoCompleteBox.AutoCompleteItems.Clear();
            autoCompleteBox.AutoCompleteItems.AddRange(items);
        }
    }
}
