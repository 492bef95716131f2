/*
 * Marks classes and methods whose results go into a QC report. QcClass holds a report name, source
 * and child types, and two lists of attribute entries, one for meta methods and one for value
 * methods. getCurrentObjectsReportableMeta and getCurrentObjectsReportableValues walk those lists
 * for one object. They keep the entries whose QcValue id is in the user selection, call each
 * method through ReportAttributeManager, and gather the processed results into one dictionary.
 * QcValue tags a method with a string id, a value type, a collection flag and an optional meta
 * string.
 */
namespace QualityControl.QCWriter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ReportableInterface;
    using EnvironmentVariables;

    [AttributeUsage(AttributeTargets.Class)]
    public class QcClass : Attribute, IReportableAttributeHandler
    {
        /// <summary>
        /// getMetaAttributes returns this list itself, not a copy, so entries added through that
        /// reference are what the meta walk iterates. Both lists start empty, and with nothing
        /// added, both reporting methods return empty dictionaries.
        /// </summary>
        private List<ReportableAttribute> metaAttributes = new List<ReportableAttribute>();
        private List<ReportableAttribute> valueAttributes = new List<ReportableAttribute>();

        /// <summary>
        /// cType may be left null when the class has no child type. VersionNumber is not set here
        /// and stays 0 until assigned.
        /// </summary>
        public QcClass(string qcName, Type sType, Type cType = null)
        {
            QcName = qcName;
            Source = sType;
            Child = cType;
        }

        /// <summary>
        /// Returns the live meta list, so callers fill it through this reference.
        /// </summary>
        public List<ReportableAttribute> getMetaAttributes()
        {
            return metaAttributes;
        }

        /// <summary>
        /// Returns the live value list, the one getCurrentObjectsReportableValues walks.
        /// </summary>
        public List<ReportableAttribute> getSimpleValuesAttributes()
        {
            return valueAttributes;
        }

        public List<ReportableAttribute> getComplexValuesAttributes()
        {
            throw new NotImplementedException();
        }

        public List<ReportableAttribute> getFilterAttributes()
        {
            throw new NotImplementedException();
        }

        public object findComplexReportableValue(object obj)
        {
            throw new NotImplementedException();
        }

        public string QcName { get; set; }
        public Type Source { get; set; }
        public Type Child { get; set; }
        public int VersionNumber { get; set; }

        /// <summary>
        /// Maps each selected QcValue method's result for obj. A null selection takes all of them.
        /// A null result is reported as the string form of NaN.
        /// </summary>
        public Dictionary<object, object> getCurrentObjectsReportableValues(object obj, ref HashSet<string> userSelection)
        {
            var dictToReturn = new Dictionary<object, object>();
            var reportableMethods = getSimpleValuesAttributes();
            foreach (ReportableAttribute attribute in reportableMethods)
            {
                // The cast requires each entry's meta attribute to implement IReportableValue. Any
                // other type throws InvalidCastException and ends the whole walk.
                var currentValue = (IReportableValue)attribute.getMetaAttribute();
                // A null selection keeps every entry, while an empty set keeps none. For example,
                // a selection of {"3"} keeps only a method tagged QcValue(3, ...).
                if(userSelection != null)
                {
                    if (!userSelection.Contains(currentValue.getReportableId()))
                    {
                        continue;
                    }
                }
                

                // With the as cast, a member that is not a method gives null and is skipped below
                // instead of throwing.
                var methodInfo = attribute.getMetaProperty() as System.Reflection.MethodInfo;
                attribute.getMetaProperty();

                if (methodInfo == null)
                {
                    continue;
                }

                // No filter arguments are passed, and FilterType.NONE applies, so the method
                // result is taken as is.
                object methodValue = ReportAttributeManager.getMethodData(methodInfo, obj, this, null, null, FilterType.NONE);

                if (methodValue != null)
                {
                    // getProcessedMethodValues adds into dictToReturn through the ref parameter
                    // and chooses the key, so one method may add more than one entry.
                    ReportAttributeManager.getProcessedMethodValues(methodValue, currentValue, ref dictToReturn, null, null);
                }
                else
                {
                    // Double.NaN.ToString() uses the current culture's NaN symbol, so the stored
                    // string can differ between machines.
                    ReportAttributeManager.getProcessedMethodValues(Double.NaN.ToString(), currentValue, ref dictToReturn, null, null);
                }
            }
            return dictToReturn;
        }

        /// <summary>
        /// Same as the value version, but for meta methods, and the selection is matched on
        /// dictionary keys.
        /// </summary>
        public Dictionary<object, object> getCurrentObjectsReportableMeta(object obj, Dictionary<string, string> userSelection = null)
        {
            // The walk matches the value version step by step, but over the meta list.
            var dictToReturn = new Dictionary<object, object>();
            var reportableMethods = getMetaAttributes();
            foreach (ReportableAttribute attribute in reportableMethods)
            {
                var currentValue = (IReportableValue)attribute.getMetaAttribute();
                if (userSelection != null)
                {
                    // Only the selection's keys are checked here, and its string values are
                    // ignored.
                    if (!userSelection.ContainsKey(currentValue.getReportableId()))
                    {
                        continue;
                    }
                }


                var methodInfo = attribute.getMetaProperty() as System.Reflection.MethodInfo;
                attribute.getMetaProperty();

                if (methodInfo == null)
                {
                    continue;
                }

                // Meta methods are invoked the same way as value methods, with no filter.
                object methodValue = ReportAttributeManager.getMethodData(methodInfo, obj, this, null, null, FilterType.NONE);

                if (methodValue != null)
                {
                    ReportAttributeManager.getProcessedMethodValues(methodValue, currentValue, ref dictToReturn, null, null);
                }
                else
                {
                    ReportAttributeManager.getProcessedMethodValues(Double.NaN.ToString(), currentValue, ref dictToReturn, null, null);
                }
            }
            return dictToReturn;
        }

        public Dictionary<string, bool> getCurrentObjectsReportableFilters(object obj, Dictionary<string, Tuple<bool, List<object>>> userSelection = null)
        {
            throw new NotImplementedException();
        }

        public bool validateFilter(Dictionary<string, bool> rowFilterInfo, Dictionary<string, UserSelectedFilter> filterList, ReportValueType filterType)
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, bool> getCurrentObjectsReportableFilters(object obj, Dictionary<string, UserSelectedFilter> userSelection = null)
        {
            throw new NotImplementedException();
        }

        public Dictionary<object, object> getCurrentObjectReportableValuesFromSignatures(object obj, List<DataSignature> signatureList, string pivotId = null)
        {
            throw new NotImplementedException();
        }

        public List<DataSignature> getCurrentObjectsReportableValueSignatures(HashSet<string> userSelection)
        {
            throw new NotImplementedException();
        }

        public void initializeCurrentReportableObject(object obj, Dictionary<string, UserSelectedInitializer> userSelection = null)
        {
            throw new NotImplementedException();
        }

        public List<ReportableAttribute> getInitializerAttributes()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Only methods can carry this attribute. Its id links a method to user selections.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class QcValue : Attribute, IReportableValue
    {
        /// <summary>
        /// The numeric id is stored as a string, and that string is what user selections are
        /// matched against.
        /// </summary>
        public QcValue(int id, QcValueType type, bool collection = false, string meta = null)
        {
            // The int becomes its decimal string, so QcValue(42, ...) matches a selection entry of
            // "42".
            Id = id.ToString();
            Type = type;
            Meta = meta;
            // The flag is only read back through isACollection.
            this.collection = collection;
        }

        public string Id { get; set; }
        public string Meta { get; set; }
        public QcValueType Type { get; set; }

        private bool collection = false;
        /// <summary>
        /// Returns the collection flag given to the constructor, which is false by default.
        /// </summary>
        public bool isACollection()
        {
            return this.collection;
        }

        

        /// <summary>
        /// This string is the one both reporting walks look up in user selections.
        /// </summary>
        public string getReportableId()
        {
            return Id;
        }

        public bool isCached()
        {
            throw new NotImplementedException();
        }

        public ReportableInterface.ReportFormat ReportFormat
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public SoftwareVersionType getVersionNumber()
        {
            throw new NotImplementedException();
        }

        public int getWorkflow()
        {
            throw new NotImplementedException();
        }

        public string Category
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
