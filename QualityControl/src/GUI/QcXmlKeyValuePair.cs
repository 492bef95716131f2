using System;
using EnvironmentVariables;
using ProteomicsTools.Data;

namespace QualityControl.GUI
{
    /// <summary>
    /// A metric node of the QC dashboard: its name (a '\' separated path below the category), its
    /// tooltip and the value a dot plot of two selected nodes compares.
    /// </summary>
    public class QcXmlKeyValuePair
    {
        public QcXmlKeyValuePair(string name, string toolTip = null)
        {
            Name = name;
            ToolTip = toolTip;
            MinSoftwareVersion = SoftwareVersionType.All;
            methodsSupported = MethodType.UNKNOWN;
        }

        public QcXmlKeyValuePair(string name, Enum multiPlotKey, string toolTip) : this(name, toolTip)
        {
            MultiPlotKey = multiPlotKey;
        }

        public string Name { get; private set; }

        public string ToolTip { get; private set; }

        /// <summary>
        /// Null when the node offers no value for a dot plot against another node.
        /// </summary>
        public Enum MultiPlotKey { get; private set; }

        /// <summary>
        /// The node is shown only from this software version on.
        /// </summary>
        public SoftwareVersionType MinSoftwareVersion { get; set; }

        /// <summary>
        /// The node is enabled only for runs of these methods; UNKNOWN enables it for all.
        /// </summary>
        public MethodType methodsSupported { get; set; }
    }
}
