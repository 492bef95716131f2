using System;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using Telerik.WinControls.UI.Data;
using EnvironmentVariables;

namespace GuiTemplates
{
    /// <summary>
    /// Exception type for failures raised while plotting.
    /// </summary>
    public class BGSPlottingException : Exception
    {
        public BGSPlottingException(string message)
            : base(message)
        {
        }
    }
    // Abstract base class for all values in the Plotting Items group. A PlottingSelectionItem needs to be able to provide a control to be set as 
    // the child of a panel. Other methods may be overridden so that the item can perform during selection from the dropdown, etc.
    public abstract class PlottingSelectionItem
    {
        private bool selected = false;
        private bool enabled = false;
        public abstract RadPanel getPanel(object selectedObject);
        public abstract string getName();
        public PlottingSelectionItem() { }
        /// <summary>
        /// Called on the currently selected item just before the list moves to another one.
        /// </summary>
        public virtual void unselect() { }
        /// <summary>
        /// The default minimum edition is RSBC. Items that need a newer edition override this so
        /// that PlottingDropDownList leaves them out.
        /// </summary>
        public virtual SoftwareVersionType MinimumSoftwareVersion { get { return SoftwareVersionType.RSBC; } }
        public virtual bool showItem(object selectedObject) { return true; }
        public virtual string getGroup() { return null; }
        public virtual void abort() { }
    }
}
