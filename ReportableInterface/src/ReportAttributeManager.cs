using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EnvironmentVariables;
using MessageLoggerNS;

namespace ReportableInterface
{
    /// <summary>
    /// Reads reportable values from objects: calls the marked method or reads the marked field,
    /// with the user's filter parameters, and stores the result under its column key.
    /// </summary>
    public static class ReportAttributeManager
    {
        /// <summary>
        /// Calls a reportable method on obj, or on the member of obj that holds an object of the
        /// method's class. WHERE_IN filters get all the user's values as their one collection
        /// parameter; other parameters take the user's value at their position, converted to the
        /// parameter's type, or their default. Returns null when the call fails.
        /// </summary>
        public static object getMethodData(MethodInfo method, object obj, IReportableAttributeHandler handler, List<ParameterInfo> parameters = null, List<object> userParameters = null, FilterType filterType = FilterType.NONE)
        {
            try
            {
                object target = getTarget(method.DeclaringType, obj, handler);
                ParameterInfo[] infos = parameters != null && parameters.Count > 0 ? parameters.ToArray() : method.GetParameters();
                object[] args = new object[infos.Length];
                for (int i = 0; i < infos.Length; i++)
                {
                    object value = infos[i].HasDefaultValue ? infos[i].DefaultValue : null;
                    if (filterType == FilterType.WHERE_IN && infos.Length == 1 && userParameters != null)
                    {
                        value = userParameters;
                    }
                    else if (userParameters != null && i < userParameters.Count && userParameters[i] != null)
                    {
                        value = userParameters[i];
                    }
                    args[i] = toParameterType(infos[i].ParameterType, value);
                }
                return target == null && !method.IsStatic ? null : method.Invoke(target, args);
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine("Reportable method " + method.Name + ": " + e.Message, ErrorLevel.WARNING, MessageType.DEBUG, e);
                return null;
            }
        }

        /// <summary>
        /// Reads a reportable field of obj, or of the member of obj that holds an object of the
        /// field's class.
        /// </summary>
        public static object getFieldData(FieldInfo field, object obj, IReportableAttributeHandler handler)
        {
            object target = getTarget(field.DeclaringType, obj, handler);
            return target == null && !field.IsStatic ? null : field.GetValue(target);
        }

        public static void getProcessedMethodValues(object value, IReportableValue reportable, ref Dictionary<object, object> values, string pivotId = null, string pivotColumnHeader = null)
        {
            addValue(value, reportable, values, pivotId, pivotColumnHeader);
        }

        public static void getProcessedFieldValues(object value, IReportableValue reportable, ref Dictionary<object, object> values, string pivotId = null, string pivotColumnHeader = null)
        {
            addValue(value, reportable, values, pivotId, pivotColumnHeader);
        }

        /// <summary>
        /// A collection value (a dictionary) gives one column per key; any other value is stored
        /// under the pivot column header or, in column reports, the reportable id. In pivot
        /// reports collection keys are prefixed with the pivot id, e.g. "Run1.Area".
        /// </summary>
        private static void addValue(object value, IReportableValue reportable, Dictionary<object, object> values, string pivotId, string pivotColumnHeader)
        {
            IDictionary collection = value as IDictionary;
            if (collection != null && reportable.isACollection())
            {
                foreach (DictionaryEntry entry in collection)
                {
                    values[pivotId == null ? entry.Key.ToString() : pivotId + "." + entry.Key] = entry.Value;
                }
            }
            else
            {
                values[pivotColumnHeader ?? reportable.getReportableId()] = value;
            }
        }

        private static object getTarget(Type declaringType, object obj, IReportableAttributeHandler handler)
        {
            if (obj == null || declaringType.IsInstanceOfType(obj))
            {
                return obj;
            }
            object member = handler != null ? handler.findComplexReportableValue(declaringType) : null;
            if (member is FieldInfo)
            {
                return ((FieldInfo)member).GetValue(obj);
            }
            if (member is MethodInfo)
            {
                return ((MethodInfo)member).Invoke(obj, null);
            }
            return null;
        }

        /// <summary>
        /// Converts a saved or typed parameter value to the parameter's type. Values of a
        /// collection parameter (array, list or set) are gathered from nested collections, so a
        /// list of strings and a list holding one string array give the same set.
        /// </summary>
        private static object toParameterType(Type type, object value)
        {
            if (value == null || value == DBNull.Value || type.IsInstanceOfType(value))
            {
                return value == DBNull.Value ? null : value;
            }
            bool collectionType = type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
            Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
            if (collectionType && element != null)
            {
                List<object> items = new List<object>();
                flatten(value, items);
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(toParameterType(element, items[i]), i);
                }
                return type.IsInstanceOfType(array) ? array : Activator.CreateInstance(type, array);
            }
            return Util.validateType(type, value.ToString());
        }

        private static void flatten(object value, List<object> items)
        {
            IEnumerable collection = value as IEnumerable;
            if (collection == null || value is string)
            {
                items.Add(value);
                return;
            }
            foreach (object item in collection)
            {
                flatten(item, items);
            }
        }
    }
}
