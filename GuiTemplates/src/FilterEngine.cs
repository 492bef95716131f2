/*
 * Decides whether a single cell value passes a Telerik FilterOperator against a filter value.
 * ApplyFilter sends null and string values to a text comparison and values that IsNumber reports
 * as numeric to a comparison on doubles; anything else fails. Both paths handle IsNull, IsNotNull
 * and None only when a value side is missing, and return false for any operator they do not cover.
 */
using EnvironmentVariables;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.WinControls.UI;
using Telerik.WinControls.Data;

namespace GuiTemplates
{
    public class FilterEngine
    {

        /// <summary>
        /// A null value takes the text path, so ApplyFilter(null, IsNull, null) returns true. A
        /// numeric value with a null filterValue returns false before any operator is checked.
        /// </summary>
        public static bool ApplyFilter(Object value, FilterOperator filter, Object filterValue)
        {
            if (value == null || value is string)
            {
                return ApplyTextFilter((string)value, filter, (string)filterValue);
            }
            else if(value.IsNumber() && filterValue != null)
            {
                // Both objects are converted to double, so boxed ints and decimals are compared too.
                return ApplyNumericFilter(Convert.ToDouble(value), filter, Convert.ToDouble(filterValue));
            }
            else
            {
                return false;
            }
        }


        private static bool ApplyTextFilter(String value, FilterOperator filter, String filterValue)
        {
            // Operators run only when both sides are present; otherwise the later branches handle
            // the null checks and None. For example, value "abc" with a null filterValue returns
            // true for IsNotNull but false for Contains.
            if(value != null && filterValue != null)
            {
                switch (filter)
                {
                    case FilterOperator.StartsWith:
                        return value.StartsWith(filterValue);
                    case FilterOperator.EndsWith:
                        return value.EndsWith(filterValue);
                    case FilterOperator.Contains:
                        return value.Contains(filterValue);
                    case FilterOperator.IsEqualTo:
                        // Exact, case-sensitive comparison: "Abc" does not equal "abc".
                        return value.Equals(filterValue);
                    case FilterOperator.IsGreaterThan:
                        // Counts as greater only when CompareTo returns exactly 1; the less-than
                        // case below likewise needs exactly -1.
                        return value.CompareTo(filterValue) == 1;
                    case FilterOperator.IsGreaterThanOrEqualTo:
                        return value.CompareTo(filterValue) >= 0 ;
                    case FilterOperator.IsLessThan:
                        return value.CompareTo(filterValue) == -1;
                    case FilterOperator.IsLessThanOrEqualTo:
                        return value.CompareTo(filterValue) <=0;
                    case FilterOperator.IsLike:
                        // The filter value is used as a regular expression pattern; text that is
                        // not a valid pattern, such as "a(b", gives false.
                        try
                        {
                            Regex regex = new Regex(filterValue);
                            return regex.IsMatch(value);
                        }
                        catch (ArgumentException)
                        {
                            return false;
                        }
                    case FilterOperator.IsNotLike:
                        try
                        {
                            Regex regex2 = new Regex(filterValue);
                            return !regex2.IsMatch(value);
                        }
                        catch (ArgumentException)
                        {
                            return false;
                        }
                    case FilterOperator.NotContains:
                        return !value.Contains(filterValue);
                    case FilterOperator.IsContainedIn:
                        // True only when the filter text sits strictly inside the value: "abcd"
                        // with "bc" gives true, but "ab" or "cd" gives false because each touches
                        // an end.
                        return value.Contains(filterValue) && !value.StartsWith(filterValue) && !value.EndsWith(filterValue);
                }
            } else if(filter == FilterOperator.IsNull || filter == FilterOperator.IsNotNull)
            {
                switch (filter)
                {
                    case FilterOperator.IsNull:
                        return value == null;
                    case FilterOperator.IsNotNull:
                        return value != null;
                }
            }else if(filter == FilterOperator.None)
            {
                return true;
            }
            // Reached for operators not listed above, such as IsNull when both strings are
            // present.
            return false;
        }


        /// <summary>
        /// Text-style operators compare the ToString forms of both doubles, which follow the
        /// current culture. For example, 12.5 with StartsWith 12 checks "12.5" against "12" and
        /// returns true.
        /// </summary>
        private static bool ApplyNumericFilter(double? value, FilterOperator filter, double? filterValue)
        {
            if (value != null)
            {
                switch (filter)
                {
                    case FilterOperator.StartsWith:
                        return value.ToString().StartsWith(filterValue.ToString());
                    case FilterOperator.EndsWith:
                        return value.ToString().EndsWith(filterValue.ToString());
                    case FilterOperator.Contains:
                        return value.ToString().Contains(filterValue.ToString());
                    case FilterOperator.IsEqualTo:
                        // Nullable Equals compares the exact double values, so 0.1 + 0.2 does not
                        // equal 0.3.
                        return value.Equals(filterValue);
                    case FilterOperator.IsGreaterThan:
                        return value > filterValue && value != null && filterValue != null;
                    case FilterOperator.IsGreaterThanOrEqualTo:
                        return value >= filterValue  && value != null && filterValue != null;
                    case FilterOperator.IsLessThan:
                        return value < filterValue && value != null && filterValue != null;
                    case FilterOperator.IsLessThanOrEqualTo:
                        return value <= filterValue && value != null && filterValue != null;
                    case FilterOperator.IsLike:
                        // The filter number's text is used as a regular expression pattern, so a
                        // decimal point in it matches any character.
                        Regex regex = new Regex(filterValue.ToString());
                        return regex.IsMatch(value.ToString());
                    case FilterOperator.IsNotLike:
                        Regex regex2 = new Regex(filterValue.ToString());
                        return !regex2.IsMatch(value.ToString());
                    case FilterOperator.NotContains:
                        return !value.ToString().Contains(filterValue.ToString());
                    case FilterOperator.IsContainedIn:
                        return value.ToString().Contains(filterValue.ToString()) && !value.ToString().StartsWith(filterValue.ToString()) && !value.ToString().EndsWith(filterValue.ToString());
                }
            }
            else if (filter == FilterOperator.IsNull || filter == FilterOperator.IsNotNull)
            {
                // With no value, only IsNull, IsNotNull and None give a result.
                switch (filter)
                {
                    case FilterOperator.IsNull:
                        return value == null;
                    case FilterOperator.IsNotNull:
                        return value != null;
                }
            }
            else if (filter == FilterOperator.None)
            {
                return true;
            }
            return false;
        }
    }
}
