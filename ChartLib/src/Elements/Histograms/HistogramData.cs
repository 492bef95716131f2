/*
 * Collects one histogram's values, grouped into named classes, and ranks histograms by a numeric
 * order. Values arrive either with a class name already known, or with an entry object whose class
 * name comes from invoking a parameterless method, found by name through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ChartLib.Elements.Histograms
{
    public class HistogramData : IComparable<HistogramData>
    {
        public readonly string XLabel = "";

        public readonly string Title = "";

        public readonly Dictionary<string, List<double>> ClassValues = new Dictionary<string, List<double>>();

        private string classMethodName = "";

        private int order;

        public HistogramData(string title, string classMethodName, string xLabel, int order)
        {
            XLabel = xLabel;
            Title = title;
            this.order = order;
            this.classMethodName = classMethodName;
        }

        /// <summary>
        /// NaN values are dropped before any class list is created, so a class only appears once it
        /// holds a real value; infinities are not filtered here.
        /// </summary>
        public void addValue(string className, double value)
        {
            if (!double.IsNaN(value))
            {
                if (!ClassValues.ContainsKey(className))
                {
                    ClassValues.Add(className, new List<double>());
                }
                ClassValues[className].Add(value);
            }
        }

        public void addValue(object entry, double value)
        {
            string className = getClassName(entry, classMethodName);
            addValue(className, value);
        }

        /// <summary>
        /// Returns the method's result as a string. It returns an empty string when the name is
        /// null, no instance method of that name exists, the method returns null, or the call
        /// throws (for example when the method needs parameters).
        /// </summary>
        public string getClassName(object o, string methodName)
        {
            try
            {
                if (methodName != null)
                {
                    MethodInfo method = o.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (method != null)
                    {
                        object obj = method.Invoke(o, null);
                        if (obj != null)
                        {
                            return obj.ToString();
                        }
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Ascending by order, so Array.Sort puts lower order values first.
        /// </summary>
        public int CompareTo(HistogramData b)
        {
            return order.CompareTo(b.order);
        }
    }
}
