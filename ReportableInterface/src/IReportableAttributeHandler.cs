using System.Collections.Generic;

namespace ReportableInterface
{
    /// <summary>
    /// The reportable members of one class, and their values, filters and initializers read from
    /// an object of that class.
    /// </summary>
    public interface IReportableAttributeHandler
    {
        List<ReportableAttribute> getSimpleValuesAttributes();

        List<ReportableAttribute> getFilterAttributes();

        List<ReportableAttribute> getInitializerAttributes();

        /// <summary>
        /// The member of the class that holds an object of the given type, whose own reportable
        /// values are reported with this class.
        /// </summary>
        object findComplexReportableValue(object obj);

        Dictionary<object, object> getCurrentObjectsReportableValues(object obj, ref HashSet<string> userSelection);

        Dictionary<object, object> getCurrentObjectReportableValuesFromSignatures(object obj, List<DataSignature> signatureList, string pivotId = null);

        List<DataSignature> getCurrentObjectsReportableValueSignatures(HashSet<string> userSelection);

        Dictionary<string, bool> getCurrentObjectsReportableFilters(object obj, Dictionary<string, UserSelectedFilter> userSelection = null);

        bool validateFilter(Dictionary<string, bool> rowFilterInfo, Dictionary<string, UserSelectedFilter> filterList, ReportValueType filterType);

        void initializeCurrentReportableObject(object obj, Dictionary<string, UserSelectedInitializer> userSelection = null);
    }
}
