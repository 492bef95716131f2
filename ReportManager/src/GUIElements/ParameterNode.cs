using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EnvironmentVariables;
using ReportableInterface;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements
{
    /// <summary>
    /// One parameter of a filter, initializer or process in the row filter tree. A WHERE_MISC
    /// parameter holds one value of the parameter's type and shows it as "label: value"; a
    /// WHERE_IN parameter holds the set of strings chosen from its filter's choice pool.
    /// </summary>
    public class ParameterNode : RadTreeNode
    {
        private readonly string label;
        private readonly object minValue;
        private readonly object maxValue;

        /// <summary>
        /// A constructor parameter of a report process, edited as a typed value.
        /// </summary>
        public ParameterNode(ParameterInfo param) : this(param, null, null, null, FilterType.WHERE_MISC)
        {
        }

        public ParameterNode(ParameterInfo param, string label, object minValue, object maxValue, FilterType filterType)
        {
            this.label = label ?? param.Name;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.MyType = param.ParameterType;
            this.FilterType = filterType;
            this.ParamDefaultValue = param.HasDefaultValue ? param.DefaultValue : null;
            this.ParameterValue = filterType == FilterType.WHERE_IN ? null : ParamDefaultValue;
            this.CheckType = CheckType.None;
            this.Text = filterType == FilterType.WHERE_IN ? "" : getLabel();
        }

        public Type MyType { get; private set; }

        public FilterType FilterType { get; private set; }

        public object ParamDefaultValue { get; private set; }

        /// <summary>
        /// A value of MyType, or for WHERE_IN parameters a set of strings.
        /// </summary>
        public dynamic ParameterValue { get; set; }

        public string getLabel()
        {
            return label + ": " + (ParameterValue == null ? "" : ParameterValue.ToString());
        }

        /// <summary>
        /// The strings a WHERE_IN parameter can take: its filter's choice pool.
        /// </summary>
        public HashSet<string> getChoices()
        {
            HashSet<string> choices = new HashSet<string>();
            FilterNode filter = Parent as FilterNode;
            ICollection pool = filter != null ? filter.ChoicePool : null;
            if (pool != null)
            {
                foreach (object choice in pool)
                {
                    choices.Add(choice.ToString());
                }
            }
            return choices;
        }

        /// <summary>
        /// True when the text is a value of the parameter's type within its minimum and maximum.
        /// </summary>
        public bool validate(string text)
        {
            IComparable value = Util.validateType(MyType, text) as IComparable;
            if (value == null)
            {
                return false;
            }
            return (minValue == null || value.CompareTo(Convert.ChangeType(minValue, MyType)) >= 0)
                && (maxValue == null || value.CompareTo(Convert.ChangeType(maxValue, MyType)) <= 0);
        }

        public string getErrorMsg()
        {
            string range = minValue != null && maxValue != null ? " between " + minValue + " and " + maxValue
                : minValue != null ? " of at least " + minValue : maxValue != null ? " of at most " + maxValue : "";
            return "'" + label + "' needs a value of type " + MyType.Name + range + ".";
        }
    }
}
