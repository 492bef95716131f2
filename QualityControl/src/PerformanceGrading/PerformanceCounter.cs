/*
 * Holds one graded performance measure: a group, a name, the displayed value text, an optional
 * tooltip and a grade kept between 0 and 6.
 */
using System;

namespace QualityControl.PerformanceGrading
{
    public class PerformanceCounter
    {
        public readonly string Group;
        public readonly string Name;
        public readonly string ToolTip;
        public readonly string Value;
        public readonly double Grade;

        public PerformanceCounter(string group, string name, string value, double grade, string tooltip = "")
        {
            // The grade is made NaN-safe, rounded to one decimal, then clamped. For example, NaN
            // gives 0, 4.26 gives 4.3, 7.2 gives 6 and -1 gives 0.
            grade = double.IsNaN(grade) ? 0 : grade;
            Group = group;
            Name = name;
            Value = value;
            Grade = Math.Min(6, Math.Max(0, Math.Round(grade, 1)));
            ToolTip = tooltip;
        }

        /// <summary>
        /// Example output: "[Group] - Name: 4.3  -  (value)". N1 formatting follows the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            return "[" + Group + "] - " + Name + ": " + Grade.ToString("N1") + "  -  (" + Value + ")";
        }
    }
}
