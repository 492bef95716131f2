/*
 * Fills the dashboard from one of two sources, chosen by the constructor used: a nested selection
 * of category, key and plots, copied as it stands, or panel XML that is parsed into the same three
 * levels. Each constructor sets only its own field and leaves the other null, so initialize takes
 * exactly one of the two paths. Category, key and plot objects are rebuilt from element
 * attributes, and each plot's settings are restored from its inner text. Malformed XML, or a
 * missing or unknown attribute value, raises an exception from the parse calls.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EnvironmentVariables;
using ProteomicsTools.Data;
using QualityControl.Enums;
using QualityControl.GUI.PlotElements;

namespace QualityControl.GUI
{
    /// <summary>
    /// A QC dashboard read from the XML of a QC panel (see AQCGuiCompiler.Export), or built from a
    /// selection of another dashboard's nodes.
    /// </summary>
    public class GuiCompiler : AQCGuiCompiler
    {
        private readonly string xml;
        private readonly Dictionary<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>> selection;

        public GuiCompiler(string xml)
        {
            this.xml = xml;
        }

        public GuiCompiler(Dictionary<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>> selection)
        {
            this.selection = selection;
        }

        /// <summary>
        /// Plots are made with their parameterless constructor and parsed from their code. An
        /// empty or missing XML gives an empty dashboard.
        /// </summary>
        protected override void initialize()
        {
            // A selection keeps the given plot instances and keys; nothing is copied.
            if (selection != null)
            {
                foreach (var category in selection)
                {
                    foreach (var key in category.Value)
                    {
                        foreach (AQCPlot plot in key.Value)
                        {
                            Add(category.Key, key.Key, plot);
                        }
                    }
                }
            }
            // With the selection constructor, xml is null, so this returns after the copy.
            if (String.IsNullOrEmpty(xml))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // GetElementsByTagName searches all descendants, not just direct children.
            foreach (XmlElement categoryElement in doc.DocumentElement.GetElementsByTagName("Category"))
            {
                // The Name attribute must match a QCCategory member exactly, or Enum.Parse throws.
                QCCategory category = (QCCategory)Enum.Parse(typeof(QCCategory), categoryElement.GetAttribute("Name"));
                foreach (XmlElement keyElement in categoryElement.GetElementsByTagName("Key"))
                {
                    string toolTip = keyElement.HasAttribute("ToolTip") ? keyElement.GetAttribute("ToolTip") : null;
                    QcXmlKeyValuePair key;
                    // Header is required: bool.Parse throws on an absent attribute, which reads as
                    // an empty string.
                    if (bool.Parse(keyElement.GetAttribute("Header")))
                    {
                        // A header key takes only its category and tooltip, so any Name is
                        // ignored.
                        key = new QcHeaderGroupKey(category, toolTip);
                    }
                    else if (keyElement.HasAttribute("MultiPlotKey"))
                    {
                        key = new QcXmlKeyValuePair(keyElement.GetAttribute("Name"), QCManager.getInstance().parseEnum(keyElement.GetAttribute("MultiPlotKey")), toolTip);
                    }
                    else
                    {
                        key = new QcXmlKeyValuePair(keyElement.GetAttribute("Name"), toolTip);
                    }
                    // Both attributes are required; an empty value makes Enum.Parse throw.
                    key.MinSoftwareVersion = (SoftwareVersionType)Enum.Parse(typeof(SoftwareVersionType), keyElement.GetAttribute("MinSoftwareVersion"));
                    key.methodsSupported = (MethodType)Enum.Parse(typeof(MethodType), keyElement.GetAttribute("Methods"));
                    foreach (XmlElement plotElement in keyElement.GetElementsByTagName("Plot"))
                    {
                        // Type must be a full type name inside AQCPlot's assembly. The true
                        // argument also allows a non-public parameterless constructor, such as the
                        // private one in QCRunBasedBoxPlot.
                        AQCPlot plot = (AQCPlot)Activator.CreateInstance(typeof(AQCPlot).Assembly.GetType(plotElement.GetAttribute("Type")), true);
                        plot.Parse(plotElement.InnerText);
                        Add(category, key, plot);
                    }
                }
            }
        }
    }
}
