/*
 * Applies user-selected initializers to an object. The object's runtime type picks its attribute
 * handler from the shared type dictionary, and that handler runs the initializers.
 */
using ReportableInterface;
using System;
using System.Collections.Generic;

namespace ReportManager.GUIElements.Export {
    public class ReportableInitializerHandler {
        private Dictionary<String, UserSelectedInitializer> userInitializers;
        private Dictionary<Type, IReportableAttributeHandler> reportableDictionary;


        public ReportableInitializerHandler(Dictionary<String, UserSelectedInitializer> userInitializers, Dictionary<Type, IReportableAttributeHandler> reportableDictionary) {
            this.userInitializers = userInitializers;
            this.reportableDictionary = reportableDictionary;
        }

        /// <summary>
        /// The lookup uses the exact runtime type, so subclasses need their own entry. Objects
        /// whose type has no entry or a null handler are left unchanged.
        /// </summary>
        public void initialize(Object o) {
            IReportableAttributeHandler instance;
            if (reportableDictionary.TryGetValue(o.GetType(), out instance) && instance != null) {
                instance.initializeCurrentReportableObject(o, userInitializers);
            }
        }
    }
}
