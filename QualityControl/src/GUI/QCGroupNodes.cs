/*
 * Builds and indexes the tree nodes that group quality-control plots, and also provides a list
 * item for QC panel files and a sort comparer for the tree. QCGroupNode and QCSubGroupNode keep
 * static registries: one top-level node per category, and one sub-group node per category-and-path
 * key. Repeated findNode calls therefore return the same instance. When a sub-group node is first
 * created, it attaches itself under its category node, through any intermediate folder nodes. Both
 * types derive from QCPlotSupportingNode, which holds the plots a node offers and colours the node
 * when settings are allowed and a plot has a settings panel. Without a call to Reset before the
 * tree is rebuilt, findNode keeps returning the nodes of the old tree.
 */
using EnvironmentVariables;
using GuiTemplates.FileSystemTree;
using QualityControl.Enums;
using QualityControl.GUI.PlotElements;
using QualityControl.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace QualityControl.GUI
{
    /// <summary>
    /// Base for tree nodes that carry a list of plots. The list is filled through AddSupportedPlot
    /// or rebuilt from child selection nodes by updateSupportedPlots.
    /// </summary>
    public abstract class QCPlotSupportingNode : RadTreeNode
    {
        /// <summary>
        /// Gate for hasSettings: while false, the node reports no settings whatever its plots
        /// offer.
        /// </summary>
        private bool allowSettings = false;
        private List<AQCPlot> supportedPlots = new List<AQCPlot>();
        public QCPlotSupportingNode(String name) : base(name)
        {
        }

        public void AddSupportedPlot(AQCPlot plot)
        {
            supportedPlots.Add(plot);
            // The colour is re-evaluated after every change, so adding a plot with a settings
            // panel recolours the node once settings are allowed.
            checkColor();
        }


        public void AddSupportedPlot(IEnumerable<AQCPlot> plots)
        {
            supportedPlots.AddRange(plots);
            checkColor();
        }

        /// <summary>
        /// Only ever sets the highlight colour. A node that later has no settings keeps the colour
        /// it already has.
        /// </summary>
        private void checkColor()
        {
            if (hasSettings())
            {
                ForeColor = GuiTemplates.TemplateColors.TELVOTRO_BLUE;
            }
        }

        /// <summary>
        /// Returns the live list rather than a new one, so changes made through it skip checkColor.
        /// </summary>
        public List<AQCPlot> getSupportedPlots()
        {
            return supportedPlots;
        }



        /// <summary>
        /// Replaces the plot list with the plots of the direct QCPlotSelectionNode children; for
        /// example, two such children give a list of exactly their two plots. Child nodes of other
        /// types are ignored.
        /// </summary>
        internal void updateSupportedPlots()
        {
            List<AQCPlot> superList = new List<AQCPlot>();

            if (Nodes.Count > 0)
            {
                foreach (RadTreeNode n in Nodes)
                {
                    if (n is GuiCompilerEditor.QCPlotSelectionNode)
                    {
                        superList.Add(((GuiCompilerEditor.QCPlotSelectionNode)n).QCPlot);
                    }
                }
            }

            // With no selection children, the existing list is kept rather than emptied.
            if (superList.Count > 0)
            {
                supportedPlots.Clear();
                supportedPlots.AddRange(superList);
                checkColor();
            }
        }

        /// <summary>
        /// True only when AllowSettings is on and at least one supported plot returns a non-null
        /// settings panel. The || short-circuit stops asking plots once one has matched.
        /// </summary>
        public bool hasSettings()
        {
            bool toret = false;

            if (allowSettings)
            {
                foreach (AQCPlot plot in supportedPlots)
                    toret = toret || plot.getSettingsPanel() != null;
            }
            return toret;
        }

        /// <summary>
        /// Write-only property; setting it recolours the node at once.
        /// </summary>
        public bool AllowSettings {
            set
            {
                allowSettings = value;
                checkColor();
            }
        }

        /// <summary>
        /// Base nodes have no multi-plot value, so SupportsMultiPlot is false unless a subclass
        /// overrides this.
        /// </summary>
        public virtual Enum MultiPlotValue {
            get
            {
                return null;
            }
        }

        public virtual bool SupportsMultiPlot {
            get
            {
                return MultiPlotValue != null;
            }
        }

    }

    public class QCGroupNode : QCPlotSupportingNode
    {
        /// <summary>
        /// One node per category, filled by the private constructor and cleared by Reset.
        /// </summary>
        private static Dictionary<QCCategory, QCGroupNode> allNodes = new Dictionary<QCCategory, QCGroupNode>();
        /// <summary>
        /// findNode indexes this by the category's integer value, so it must be assigned before the
        /// first group node is created.
        /// </summary>
        internal static Image[] categoryImages = null;

        internal readonly QCCategory Category;

        /// <summary>
        /// Also clears the sub-group registry, since sub-group nodes hang under group nodes. Nodes
        /// already placed in a tree stay there.
        /// </summary>
        public static void Reset()
        {
            allNodes.Clear();
            QCSubGroupNode.Reset();
        }
        public static QCGroupNode findNode(QCCategory category)
        {
            if (allNodes.ContainsKey(category))
            {
                return allNodes[category];
            }
            // The constructor registers the new node, so the next call for this category returns
            // it.
            return new QCGroupNode(category, categoryImages[(int)category]);
        }

        List<AQCPlot> supportedPlots = new List<AQCPlot>();

        /// <summary>
        /// The display text comes from the category's display name, and the node is 48 high and
        /// starts expanded.
        /// </summary>
        private QCGroupNode(QCCategory category, Image ico) : base(EnumPropertyDisplayName.GetDisplayName(category))
        {
            Category = category;
            Image = ico;
            ItemHeight = 48;
            Expanded = true;
            allNodes[category] = this;
        }

    }

    public class QCSubGroupNode : QCPlotSupportingNode
    {
        /// <summary>
        /// Keyed by the category's string form joined directly to the sub-group path.
        /// </summary>
        private static Dictionary<string, QCSubGroupNode> allNodes = new Dictionary<string, QCSubGroupNode>();
        public readonly Enum multiPlotValue;

        public static void Reset()
        {
            allNodes.Clear();
        }

        /// <summary>
        /// Returns the registered node for the key, creates one when autoCreate is true, or
        /// otherwise returns null. multiPlotValue only matters on creation; a node that is found
        /// keeps the value it was built with.
        /// </summary>
        public static QCSubGroupNode findNode(QCCategory category, String subgroup, Enum multiPlotValue = null, bool autoCreate = true)
        {
            string key = category + subgroup;
            if (allNodes.ContainsKey(key))
            {
                return allNodes[key];
            }

            if (autoCreate)
            {
                return new QCSubGroupNode(category, subgroup, multiPlotValue);
            }

            return null;
        }

        /// <summary>
        /// Walks up through the parents to the nearest QCGroupNode, or gives null if the node is
        /// not under one.
        /// </summary>
        public QCGroupNode QCGroupNode {
            get { return findQCGroupNode(this); }
        }

        private static QCGroupNode findQCGroupNode(RadTreeNode node)
        {
            if (node is QCGroupNode)
            {
                return (QCGroupNode)node;
            }
            if (node.Parent != null)
            {
                return findQCGroupNode(node.Parent);
            }
            return null;
        }

        /// <summary>
        /// Example: category C with subGroup "Mass\Accuracy" finds or creates group node C. It then
        /// reuses or adds a plain folder node "Mass" under C via Find, and adds this node with text
        /// "Accuracy" beneath that folder. A path without backslashes goes straight under the group
        /// node.
        /// </summary>
        QCSubGroupNode(QCCategory category, string subGroup, Enum multiPlotValue = null) : base(subGroup)
        {
            RadTreeNode parent = QCGroupNode.findNode(category);
            this.multiPlotValue = multiPlotValue;
            /* Split subgroup into folders */
            string[] folders = subGroup.Split('\\');

            /** Create folders */
            for (int i = 0; i < folders.Length - 1; i++)
            {
                RadTreeNode tmp = parent.Find(n => n.Text.Equals(folders[i]));

                if (tmp == null)
                {
                    tmp = new RadTreeNode(folders[i]);
                    parent.Nodes.Add(tmp);
                }
                parent = tmp;
            }

            /** Use the last folder as the node text */
            string lastFolder = folders[folders.Length - 1];
            // The base constructor received the whole path as text; here it is replaced by the
            // last segment only.
            Text = lastFolder;
            parent.Nodes.Add(this);

            // The node is registered under the full path, so the same leaf name in different
            // folders gives separate nodes.
            string nodeKey = category + subGroup;
            allNodes[nodeKey] = this;

        }

        public override Enum MultiPlotValue
        {
            get
            {
                return multiPlotValue;
            }
        }
    }

    /// <summary>
    /// List item that shows a QC panel file by name and icon and passes its data through.
    /// </summary>
    public class QCPanelFileNode : ListViewDataItem
    {
        private QCManager.QCPanelFile qcPanel;
        public readonly string Comment = "";

        public QCPanelFileNode(QCManager.QCPanelFile qcPanel) : base(qcPanel)
        {
            this.qcPanel = qcPanel;
            FileInfo fileInfo = new FileInfo(qcPanel.Path);
            Text = qcPanel.PanelName;

            Image = qcPanel.KitIcon;
            // The comment is copied once here; Refresh reloads the panel but does not update this
            // field.
            Comment = qcPanel.Comment;
        }

        /// <summary>
        /// Re-reads the panel's kit file. Peptides, FilePath and XMLGuiBuilderCode read from the
        /// panel on each access, so they follow the reload.
        /// </summary>
        public void Refresh()
        {
            qcPanel.Refresh();
        }

        public System.Collections.Generic.Dictionary<string, QcPanels.QcKitPeptide> Peptides {
            get {
                return qcPanel.Peptides;
            }
        }

        public string FilePath {
            get { return qcPanel.Path; }
        }
        public string XMLGuiBuilderCode {
            get { return qcPanel.XMLGuiCode; }
        }

    }

    /// <summary>
    /// Orders two group nodes by their category enum values. Any other pair, including a group node
    /// against a plain node, is ordered by text.
    /// </summary>
    public class QCNodeComparer : IComparer<RadTreeNode>
    {
        public int Compare(RadTreeNode a, RadTreeNode b)
        {
            if (a is QCGroupNode && b is QCGroupNode)
            {
                return ((QCGroupNode)a).Category.CompareTo(((QCGroupNode)b).Category);
            }
            else
            {
                return a.Text.CompareTo(b.Text);
            }
        }
    }
}
