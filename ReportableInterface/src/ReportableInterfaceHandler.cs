/*
 * Each method casts the object to IReportable once and forwards the call, with the consumer or
 * version it was given, so callers can walk any object graph without checking types.
 * Non-reportable objects get fixed defaults: null for children, parent, id and meta info, true for
 * both visibility checks, false for grouping.
 */
using System.Collections.Generic;

namespace ReportableInterface
{
    /// <summary>
    /// Walks the reportable data tree: asks an IReportable object for its children, parent and
    /// id. An object that is no IReportable is a leaf that is always shown.
    /// </summary>
    public static class ReportableInterfaceHandler
    {
        /// <summary>
        /// Null, not an empty list, marks a leaf, so callers must check for it before iterating.
        /// </summary>
        public static List<object> getChildObjects(object obj, ReportableConsumer consumer)
        {
            IReportable reportable = obj as IReportable;
            return reportable != null ? reportable.getChildren(consumer) : null;
        }

        public static object getParent(object obj)
        {
            IReportable reportable = obj as IReportable;
            return reportable != null ? reportable.getReportableParent() : null;
        }

        public static string getId(object obj, ReportableConsumer consumer)
        {
            IReportable reportable = obj as IReportable;
            return reportable != null ? reportable.getReportableContainerId(consumer) : null;
        }

        public static bool showInReport(object obj, ReportableConsumer consumer)
        {
            IReportable reportable = obj as IReportable;
            return reportable == null || reportable.showInReport(consumer);
        }

        /// <summary>
        /// softwareVersion is passed on unchanged and only the object decides what it means; a
        /// non-reportable object passes every version.
        /// </summary>
        public static bool isVisibleInCurrentVersion(object obj, int softwareVersion, ReportableConsumer consumer)
        {
            IReportable reportable = obj as IReportable;
            return reportable == null || reportable.isVisibleInCurrentVersion(softwareVersion, consumer);
        }

        /// <summary>
        /// Unlike the visibility checks, the default here is false: grouping happens only where a
        /// reportable object allows it.
        /// </summary>
        public static bool allowGrouping(object obj, ReportableConsumer consumer)
        {
            IReportable reportable = obj as IReportable;
            return reportable != null && reportable.allowGrouping(consumer);
        }

        public static Dictionary<string, string> getMetaInfo(object obj)
        {
            IReportable reportable = obj as IReportable;
            return reportable != null ? reportable.getMetaInfo() : null;
        }

        /// <summary>
        /// Only a reportable object receives the filters; for any other object the call does
        /// nothing.
        /// </summary>
        public static void preApplyFilters(object obj, IValidateReportableFilter filters)
        {
            IReportable reportable = obj as IReportable;
            if (reportable != null)
            {
                reportable.preApplyFilter(filters);
            }
        }
    }
}
