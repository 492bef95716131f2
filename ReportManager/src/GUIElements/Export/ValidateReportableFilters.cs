/*
 * Decides whether one object passes the user's filter selection. It hands the object's current
 * filter values and the selected filters to the attribute handler registered for its type.
 */
using ReportableInterface;
using System;
using System.Collections.Generic;

namespace ReportManager.GUIElements.Export {
    public class ValidateReportableFilters : IValidateReportableFilter {
        private Dictionary<String, UserSelectedFilter> userFilters;
        private Dictionary<Type, IReportableAttributeHandler> reportableDictionary;

        public ValidateReportableFilters(Dictionary<String, UserSelectedFilter> userFilters, Dictionary<Type, IReportableAttributeHandler> reportableDictionary) {
            this.userFilters = userFilters;
            this.reportableDictionary = reportableDictionary;
        }

        /// <summary>
        /// Evaluates the filters through the handler registered for the exact runtime type. An
        /// object whose type has no entry or a null handler returns false and is treated as
        /// filtered out.
        /// </summary>
        public bool validate(object o, ReportValueType valueType = ReportValueType.EXPORT) {
            IReportableAttributeHandler instance;
            if(reportableDictionary.TryGetValue(o.GetType(), out instance) && instance != null) {
                Dictionary<String, bool> currObjectsFilters = instance.getCurrentObjectsReportableFilters(o, userFilters);
                return instance.validateFilter(currObjectsFilters, userFilters, valueType);
            }

            return false;
        }
    }
}
