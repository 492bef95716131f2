/*
 * A panel that lets a user pick one of several tree filter methods from a dropdown, shows that
 * method's input form below it with a tooltip icon, and offers a link to remove all filters. The
 * methods passed in are handed to a TreeFiltering instance. Each method's FilterChanged is
 * forwarded as this panel's FilterChanged, after the remove link's visibility is updated. Filter
 * applies the current settings to a given tree view.
 */
using EnvironmentVariables;
using GuiTemplates.GenericTreeFiltering;
using GuiTemplates.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace GuiTemplates.GenericTreeFiltering
{
    public class CustomTreeFilterPanel : RadPanel
    {
        private LinkLabelTemplate removeAllFilters;
        private AbstractFilterMethod[] filterMethods;

        public event EventHandler FilterChanged;

        private TreeFiltering treeFilter = new TreeFiltering();
        private RadLabel treeFilterTooltipLabel = new RadLabel();
        private ToolTip treeFilterToolTip = new TooltipTemplate(null);
        private RadPanel filterValuePanel = new RadPanel();
        private CheckBoxDropDownList filterDropDown = new CheckBoxDropDownList();

        public CustomTreeFilterPanel()
        {
            initGUI();
        }

        /// <summary>
        /// Called from the constructor before any filter methods exist, so an override must not
        /// rely on them.
        /// </summary>
        protected virtual void initGUI()
        {

            this.Height = 120;

            #region filterGUI

            #region filterContainer
            this.BackColor = Color.White;
            this.PanelElement.PanelBorder.BoxStyle = BorderBoxStyle.FourBorders;
            this.PanelElement.PanelBorder.LeftWidth = 0;
            this.PanelElement.PanelBorder.RightWidth = 0;
            this.PanelElement.PanelBorder.BottomWidth = 0;
            this.PanelElement.PanelBorder.TopColor = TemplateColors.BORDER_LIGHT;
            BorderlessPanel filterPanel = new BorderlessPanel();
            filterPanel.Dock = DockStyle.Top;
            filterPanel.Height = 25;
            #endregion

            #region filter tooltip
            treeFilterTooltipLabel.Image = Properties.Resources.ABOUT_ICO_SMALL.ToBitmap().Resize(16, 16);
            treeFilterTooltipLabel.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            treeFilterTooltipLabel.Dock = DockStyle.Right;
            #endregion

            #region filter dropdown
            filterDropDown.SelectedIndexChanged += filterDropDown_SelectedIndexChanged;
            filterDropDown.DropDownStyle = RadDropDownStyle.DropDownList;
            #endregion
            
            this.Padding = new Padding(3, 5, 3, 5);
            
            removeAllFilters = new LinkLabelTemplate("Remove All Filters");
            removeAllFilters.Visible = false;
            removeAllFilters.Click += removeAllFilters_Click;
            removeAllFilters.AutoSize = false;
            removeAllFilters.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            filterDropDown.Dock = DockStyle.Fill;
            filterValuePanel.Dock = DockStyle.Top;
            removeAllFilters.Dock = DockStyle.Top;
            filterValuePanel.Padding = new Padding(0,8,0,0); 
            filterValuePanel.PanelElement.PanelBorder.Width = 0;
            filterValuePanel.Height = 30;
            removeAllFilters.Height = 25;
            
            filterDropDown.Height = 25;
            
            // Docking processes the last-added control first, so filterPanel ends up at the top,
            // the value panel below it and the remove link under that.
            this.Controls.Add(removeAllFilters);
            this.Controls.Add(filterValuePanel);
           

            // The tooltip label is added last, so it is docked right first and the dropdown fills
            // the remaining width.
            filterPanel.Controls.Add(filterDropDown);
            filterPanel.Controls.Add(treeFilterTooltipLabel);
            this.Controls.Add(filterPanel);
                        
            #endregion

         
        }

        /// <summary>
        /// Chains to the parameterless constructor so the dropdown exists before filters are added
        /// to it.
        /// </summary>
        public CustomTreeFilterPanel(AbstractFilterMethod[] filterMethods)
            : this()
        {
            this.InitFilters(filterMethods);
        }

        private void InitFilters(AbstractFilterMethod[] filterMethods)
        {
            this.filterMethods = filterMethods;
            for(int i=0; i < filterMethods.Length; i++)
            {
                if(filterMethods[i].showInDropDown())
                    filterDropDown.Items.Add(new CustomListDataItem(filterMethods[i].Name, filterMethods[i], false));
                // Every method is subscribed, including ones kept out of the dropdown, so their
                // changes also reach this panel's listeners.
                filterMethods[i].FilterChanged += CustomTreeFilterPanel_FilterChanged;
            }
            this.treeFilter.setMode(this.filterMethods);
            // Selecting the first entry fires the selection handler, which shows that method's
            // input form and tooltip.
            filterDropDown.SelectedIndex = 0;
            filterDropDown.DropDownHeight = 250;
        }

        private void CustomTreeFilterPanel_FilterChanged(object sender, FilterChangedEventArgs e)
        {
            OnFilterChanged();
        }

        public void Filter(RadTreeView treeView)
        {
            treeFilter.Filter(treeView);
        }

        public TreeFiltering TreeFilter
        {
            get { return treeFilter; }
        }

        /// <summary>
        /// The remove link is shown only while TreeFiltering reports at least one selected filter;
        /// listeners are notified after that update.
        /// </summary>
        private void OnFilterChanged()
        {
            if(treeFilter.SelectedFilterCount > 0)
            {
                removeAllFilters.Visible = true;
            }
            else
            {
                removeAllFilters.Visible = false;
            }
            if (FilterChanged != null)
            {
                FilterChanged(this, new EventArgs());
            }

        }

        public void ClearFilter()
        {
            // Shares the link's click handler, passing a null sender and null args, which the
            // handler does not read.
            removeAllFilters_Click(null, null);
        }

        #region GUI events
        /// <summary>
        /// Each Available = false raises a FilterChanged for methods that were active. clear()
        /// empties their inputs, which can raise further FilterChanged events through their input
        /// handlers. A final OnFilterChanged runs even when nothing was active.
        /// </summary>
        void removeAllFilters_Click(object sender, EventArgs e)
        {
            for(int i = 0; i < filterMethods.Length; i++)
            {
                filterMethods[i].Available = false;
                filterMethods[i].clear();
            }
            OnFilterChanged();
        }
        /// <summary>
        /// Input forms are cached by each method, so switching back to a method shows the same
        /// panel with the values entered earlier. Clearing the host panel only removes the previous
        /// form from it, leaving the form available for reuse.
        /// </summary>
        void filterDropDown_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
        {
            if (filterDropDown.SelectedItem != null && filterDropDown.SelectedItem.Value is AbstractFilterMethod)
            {
                this.filterValuePanel.Controls.Clear();
                RadPanel valueForm = ((AbstractFilterMethod)filterDropDown.SelectedItem.Value).getFilterInputForm();
                valueForm.Dock = DockStyle.Fill;
                this.filterValuePanel.Controls.Add(valueForm);
                valueForm.BringToFront();
                treeFilterToolTip.SetToolTip(treeFilterTooltipLabel, ((AbstractFilterMethod)filterDropDown.SelectedItem.Value).getToolTip());
            }
        }
        #endregion

    }

    
}
