/*
 * Acts as a list view item for one synonym key. It holds a list of candidate modifications and the
 * one assigned to the key. The key is fixed at construction. Setting AssignedModification does not
 * change the display, so callers invoke updateVisualization afterwards. That method rebuilds the
 * item's text and icon from the key and the assignment.
 */
using System.Collections.Generic;
using System.Drawing;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using SmartAssembly.ReportUsage;

namespace ModificationDesigner
{
    /// <summary>
    /// Holds infos 
    /// 
    /// </summary>
    public class SynonymInfo : ListViewDataItem
    {
        /// <summary>
        /// The label is the first text shown, and updateVisualization replaces it later.
        /// </summary>
        public SynonymInfo(string key, string label)
        {
            Text = label;
            Key = key;
            ModList = new List<ModificationObject>();
        }

        public List<ModificationObject> ModList
        {
            get; set;
        }

        private List<ModificationObject> modObject = new List<ModificationObject>();
        private ModificationObject _assigned;
        /// <summary>
        /// A null assignment reports a usage event before it is stored, and a non-null value is
        /// stored without reporting.
        /// </summary>
        public ModificationObject AssignedModification
        {
            get
            {
                return _assigned;
            }
            set
            {
                if (value == null)
                {
                    UsageCounter.ReportUsage("[Modification Management] Manually assigned modification");
                }
                _assigned = value;
            }
        }

        /// <summary>
        /// With key "#A" and an assigned title "T", the text becomes "#A\nT" with the checked icon;
        /// with no assignment it becomes "#A\nUnknown Modification" with the rejected icon.
        /// </summary>
        public void updateVisualization()
        {
            if(AssignedModification == null)
            {
                Text = Key + "\nUnknown Modification";
                Image = ModificationDesigner.Properties.Resources.rejected.ToBitmap();
            }
            else
            {
                Text = Key + "\n" + AssignedModification.Title;
                Image = ModificationDesigner.Properties.Resources._checked.ToBitmap();
            };
        }

        public string Key { get; private set; }

        /// <summary>
        /// Drops the first character of Key, so "#abc" gives "abc" and a one-character key gives an
        /// empty string; an empty key makes Substring throw.
        /// </summary>
        public string ModificationSynonymeString
        {
            get
            {
                return Key.Substring(1);
            }
        }
    }
}
