using System;
using ReportableInterface;
using EnvironmentVariables;


namespace ReportManager.ReportAttributes
{
    /// <summary>
    /// Class Attribute
    /// Meta Data for Internal and Derived Report objects to determine how to represent and traverse the object graph.
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Class)]
    public class ReportableClass : Attribute
    {
        /// <summary>
        /// All values come from the attribute constructor; only IsPivot can change later.
        /// </summary>
        private readonly string reportName;
        private readonly Type sourceType;
        private readonly Type childType;
        private readonly string classLabel;
        private readonly string iconKey;
        private readonly int metaID;
        /// <summary>
        /// Kept as object. getVersionNumber unboxes it to int, so it must hold a boxed int or an
        /// int-based enum, or be null; any other type throws InvalidCastException.
        /// </summary>
        private readonly object version;
        private readonly bool visible;
        


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reportName">Name to be used to distinguish between projects</param>
        /// <param name="classLabel">Name to be used to distinguish between visualized objects.</param>
        /// <param name="sType">Class Iteraating over</param> 
        /// <param name="cType">Class returned by sType</param>
        /// <param name="iconKey">Key of the Icon file used to represent the class</param>
        /// <param name="visible">Represent the class</param>
        /// <param name="isPivot">Represent this class as a unique report object</param>
        /// <param name="version">Year of the given analysis workflow.</param>
        /// <param name="metaID">Used to differentiate classes for propogating Element Node IDs.</param>
        public ReportableClass(string reportName, string classLabel, Type sType, Type cType, Object version, string iconKey="", bool visible = true, bool isPivot = false, int metaID = 1)
        {
            // Values are stored as given. A null cType makes hasChild false, which marks the end
            // of the traversal chain.
            this.reportName = reportName;
            this.classLabel = classLabel;
            this.sourceType = sType;
            this.childType = cType;
            this.version = version;
            this.IsPivot = isPivot;
            this.iconKey = iconKey;
            this.visible = visible;
            // Defaults to 1 when not supplied.
            this.metaID = metaID;
        }

        /// <summary>
        /// Get the Ramjet Software Version
        /// </summary>
        /// <returns></returns>
        public int getVersionNumber() { if(this.version != null)return (int)this.version;return 0;}

        /// <summary>
        /// Name for the report.
        /// </summary>
        /// <returns></returns>
        public String getReportName() { return this.reportName; }

        /// <summary>
        /// Meta ID
        /// </summary>
        /// <returns></returns>
        public int getMetaID() { return this.metaID; }

        /// <summary>
        /// Icon Key
        /// </summary>
        /// <returns></returns>
        public string getIconKey() { return this.iconKey; }

        /// <summary>
        /// Label Value
        /// </summary>
        /// <returns></returns>
        public String getClassLabel() { return this.classLabel; }

        /// <summary>
        /// Class iterating over.
        /// </summary>
        /// <returns></returns>
        public Type getSourceType() { return this.sourceType; }

        /// <summary>
        /// Class object interating returns
        /// </summary>
        /// <returns></returns>
        public Type getChildType() { return this.childType; }

        /// <summary>
        /// is this the last item in the heirarchy/query? true
        /// </summary>
        /// <returns></returns>
        public bool hasChild() { return this.childType != null; }

        /// <summary>
        /// Flag used to determine how to visualize the member. Setter and Getter
        /// </summary>
        public bool IsPivot { get; set; }
    }
}
