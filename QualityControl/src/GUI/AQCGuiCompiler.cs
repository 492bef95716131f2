/*
 * Keeps a lazily built map from category to metric key to an ordered list of plots, and writes
 * that map out as XML. The GuiDescription getter creates the empty map and then calls the
 * subclass's initialize, which fills it through Add. Add works on the field directly, so it must
 * run only after the getter has created the map, as it does inside initialize. Export reads
 * through the getter, so calling it first also triggers initialization.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using QualityControl.Enums;
using QualityControl.GUI.PlotElements;

namespace QualityControl.GUI
{
    /// <summary>
    /// Describes a QC dashboard: its categories, the metric nodes of each category and the plots
    /// of each node. Subclasses fill it in initialize, which runs on first use.
    /// </summary>
    public abstract class AQCGuiCompiler
    {
        private Dictionary<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>> guiDescription;

        public Dictionary<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>> GuiDescription
        {
            get
            {
                if (guiDescription == null)
                {
                    // The map is assigned before initialize runs so that Add calls made inside
                    // initialize find it. A second read skips initialize because the field is no
                    // longer null.
                    guiDescription = new Dictionary<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>>();
                    initialize();
                }
                return guiDescription;
            }
        }

        protected abstract void initialize();

        /// <summary>
        /// Adds a plot to the node of the key; plots of one key keep their order.
        /// </summary>
        protected void Add(QCCategory category, QcXmlKeyValuePair key, AQCPlot plot)
        {
            if (!guiDescription.ContainsKey(category))
            {
                guiDescription[category] = new Dictionary<QcXmlKeyValuePair, List<AQCPlot>>();
            }
            // QcXmlKeyValuePair does not override Equals, so keys match by reference. Two separate
            // instances that both have the Name "A" become two Key elements.
            if (!guiDescription[category].ContainsKey(key))
            {
                guiDescription[category][key] = new List<AQCPlot>();
            }
            guiDescription[category][key].Add(plot);
        }

        /// <summary>
        /// The description as the XML a QC panel stores and GuiCompiler reads:
        /// &lt;QCGui&gt;&lt;Category Name&gt;&lt;Key Name ToolTip MultiPlotKey Header MinSoftwareVersion
        /// Methods&gt;&lt;Plot Type&gt;plot code&lt;/Plot&gt;…
        /// </summary>
        public string Export()
        {
            StringBuilder builder = new StringBuilder();
            // The using block disposes the writer before the builder is read at the end, so all
            // buffered output reaches the string.
            using (XmlWriter writer = XmlWriter.Create(builder))
            {
                writer.WriteStartElement("QCGui");
                foreach (KeyValuePair<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>> category in GuiDescription)
                {
                    writer.WriteStartElement("Category");
                    writer.WriteAttributeString("Name", category.Key.ToString());
                    foreach (KeyValuePair<QcXmlKeyValuePair, List<AQCPlot>> key in category.Value)
                    {
                        writer.WriteStartElement("Key");
                        writer.WriteAttributeString("Name", key.Key.Name);
                        // A null ToolTip or MultiPlotKey leaves that attribute out entirely rather
                        // than writing it empty.
                        if (key.Key.ToolTip != null)
                        {
                            writer.WriteAttributeString("ToolTip", key.Key.ToolTip);
                        }
                        if (key.Key.MultiPlotKey != null)
                        {
                            writer.WriteAttributeString("MultiPlotKey", key.Key.MultiPlotKey.ToString());
                        }
                        // bool.ToString writes "True" for a QcHeaderGroupKey and "False" for every
                        // other key.
                        writer.WriteAttributeString("Header", (key.Key is QcHeaderGroupKey).ToString());
                        writer.WriteAttributeString("MinSoftwareVersion", key.Key.MinSoftwareVersion.ToString());
                        writer.WriteAttributeString("Methods", key.Key.methodsSupported.ToString());
                        foreach (AQCPlot plot in key.Value)
                        {
                            writer.WriteStartElement("Plot");
                            // The full type name records which plot class the code text belongs
                            // to.
                            writer.WriteAttributeString("Type", plot.GetType().FullName);
                            writer.WriteString(plot.ToParsableString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return builder.ToString();
        }
    }
}
