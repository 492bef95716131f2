using EnvironmentVariables;
using System;

namespace ChartLib.Elements.Histograms {
    /// <summary>
    /// attribute for the automatic creation of histograms
    /// Methods and fields marked with this attribute are automatically added to a histogram
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field)]
    public class HistogramValue:Attribute {
        private readonly string title;
        private readonly string xLabel;
        private readonly string classMethodName;
        private readonly int order;
        /// <summary>
        /// Defaults to INTEGRATION when no version is given to the constructor.
        /// </summary>
        private readonly SoftwareVersionType version=SoftwareVersionType.INTEGRATION;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="title">the graph title of the histogram</param>
        /// <param name="xLabel">the label of the x axis of the histogram</param>
        /// <param name="classMethodName">the name of the method which returns the value</param>
        /// <param name="order">the order in which the histograms are attached and shown to the user</param>
        /// <param name="softwareVersion">the software version from which on the method is shown</param>
        public HistogramValue(string title, string xLabel, String classMethodName = null, int order = 0, SoftwareVersionType softwareVersion= SoftwareVersionType.INTEGRATION) {
            this.title = title;
            this.xLabel = xLabel;
            this.classMethodName = classMethodName;
            this.order = order;
            this.version = softwareVersion;
        }
        /// <summary>
        /// returns the graph title of the histogram
        /// </summary>
        /// <returns>histogram title</returns>
        public string getTitle() {
            return title;
        }
        /// <summary>
        /// returns the x axis label of the histogram
        /// </summary>
        /// <returns>x axis label</returns>
        public string getXLabel() {
            return xLabel;
        }
        /// <summary>
        /// returns the name of the Class method invoked to create the histogram
        /// </summary>
        public string getClassMethodName() {
            return classMethodName;
        }
        /// <summary>
        /// returns the order in which the histograms are attached and shown to the user
        /// </summary>
        public int getOrder() {
            return this.order;
        }
        /// <summary>
        /// returns true if the histogram should be shown in the given software version
        /// </summary>
        /// <param name="currentVersion">the current software version</param>
        public bool isShown(SoftwareVersionType currentVersion) {
            // This depends on the declaration order of the enum values. The histogram shows from
            // its own version onward, so reordering the enum changes visibility.
            return currentVersion >= this.version;
        }
        
    }
}
