using System;
using System.Collections.Generic;
using EnvironmentVariables;
using System.Windows.Forms;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace GuiTemplates
{
    /// <summary>
    /// Panel, which displays the postprocessing results based on different plotting context menues (diffrent for each clcik on a project element)
    /// you can define a number of buttons, which are always displayed with one single instance of the radcontrol
    /// use defaultMenu to get this routine, where you may add entries for every context dropdown menu you may provide, the routine uses this combo
    /// to find the suitable dropdown menu you defined for ya, 
    ///  finally you add the new dropdown context menu to it, where you can fill the drop down mene with content 
    /// after all: After ya have done all these settings you call Show, which activates the selection process, upon selection it will return the suitable context menu
    /// containing the behaviour defining the selection results (e.g. showing the result in a radmatrix)
    /// the only other thing to do is to define the type of object to react to when clicking on the component, with gridSelection.PlottongComponent = typeof(InteractionelementType)
    /// 
    /// how to clear sub routines (remove stuff, which was added somewhere in the MainForm, (see for example defaultContextMenu, tabbing)
    /// you need to clear your (add) object in every sub class, where it is added! 
    /// e.g. in the executed MouseEventHandler (for each plotting dropdown menu defined)
    /// </summary> 
    public class GuiPlottingPanel : RadPanel
    {
   
        object lastSelectedObject;
        RecursiveAutoSplitContainer splitPanel;
        /// <summary>
        /// Keyed by the full runtime type name of the clicked object, so only objects of exactly
        /// that type match, not subclasses. Each type may own several dropdowns.
        /// </summary>
        Dictionary<String, List<PlottingDropDownList>> dropDownMenues = new Dictionary<String, List<PlottingDropDownList>>();
        RadPanel selectionPanel = new RadPanel();
        RadLabel emptyMessage = new RadLabel();
        RadPanel emptyPanel = new RadPanel();
        
        EnvironmentVariables.SoftwareVersionType currentSoftwareVersion;

        /// <summary>
        /// One SplitPanel per dropdown of the current type, reused from one selection to the next.
        /// Panels left empty after plotting are removed in checkSplitPanels.
        /// </summary>
        List<SplitPanel> panelStock = new List<SplitPanel>();
        bool panelStockChanged;
     
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="currentSoftwareVersion">which software version is activated?</param>
        /// <param name="orientation">orientation of main plotting panel (whole window)</param>
        public GuiPlottingPanel(EnvironmentVariables.SoftwareVersionType currentSoftwareVersion, Orientation orientation = Orientation.Horizontal)
        {
            splitPanel = new RecursiveAutoSplitContainer(orientation, new Padding(1));
            splitPanel.Dock = DockStyle.Fill;

            selectionPanel.Dock = DockStyle.Top;
            selectionPanel.Height = 30;
            selectionPanel.PanelElement.PanelBorder.BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            selectionPanel.PanelElement.PanelBorder.LeftColor = TemplateColors.BORDER_DARK;
            selectionPanel.PanelElement.PanelBorder.RightColor = TemplateColors.BORDER_DARK;
            selectionPanel.PanelElement.PanelBorder.TopColor = TemplateColors.BORDER_DARK;
            selectionPanel.PanelElement.PanelBorder.BottomWidth = 0;

            // Order matters: the control added last is docked first, so the top selection bar
            // takes its 30 px before the fill panel takes the rest. showEmptyPanel keeps this by
            // re-adding selectionPanel last.
            Controls.Add(splitPanel);
            Controls.Add(selectionPanel);
            selectionPanel.BackColor = System.Drawing.Color.White;
            splitPanel.BackColor = System.Drawing.Color.White;
            // Stays hidden until initContext meets a dropdown with more than one item.
            selectionPanel.Visible = false;
            this.currentSoftwareVersion = currentSoftwareVersion;
            setMessageToDefault();

            emptyMessage.AutoSize = false;
            emptyMessage.Dock = DockStyle.Fill;
            emptyMessage.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
           
            emptyPanel.PanelElement.PanelBorder.Width = 1;
            emptyPanel.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
            emptyPanel.Dock = DockStyle.Fill;
            emptyPanel.Padding = new System.Windows.Forms.Padding(1);
            emptyPanel.Controls.Add(emptyMessage);

            // Nothing is plotted yet, so the empty message replaces the split panel.
            showEmptyPanel(true);
         
        }

        /// <summary>
        /// context is each class type, you may provide at once
        /// you add dropdown menous here via its nme 
        /// each context may provide one or more dropdownmenues (add with method below)
        /// </summary>
        /// <typeparam name="T">context type, which should react to clicks</typeparam>
        /// <param name="label">text en lable in the headline area</param>
        /// <returns>The new context menu, you may add at once</returns>
        public PlottingDropDownList addNewContextDropDownMenu<T>(String label = null)
        {
            // Must match the key built from selectedObject.GetType() in setSelection.
            String name = typeof(T).ToString();
            if (!dropDownMenues.ContainsKey(name))
            {
                dropDownMenues[name] = new List<PlottingDropDownList>();
            }
            // Passes the number of dropdowns already registered for this type, which is 0 for the
            // first.
            PlottingDropDownList retVal = new PlottingDropDownList(label, (dropDownMenues[name]).Count);
            retVal.currentSoftwareVersion = currentSoftwareVersion;
            // Changing aborts the plots of the last selection, and Changed then re-plots the same
            // object with the new choice.
            retVal.SelectedIndexChanged += dropdown_SelectedIndexChanged;
            retVal.SelectedIndexChanging += dropdown_SelectedIndexChanging;
            dropDownMenues[name].Add(retVal);
            return retVal;
        }


      

        private void dropdown_SelectedIndexChanging(Object sender, PositionChangingCancelEventArgs e)
        {
            unselectLastSelection();        
        }
        /// <summary>
        /// removes all dropdown context menus added with method above, uses dictionary clear
        /// </summary>
        public void close()
        {
            // After this, setSelection matches no type until dropdowns are added again.
            dropDownMenues.Clear();
            lastSelectedObject = null;
        }

        private void dropdown_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            setSelection(lastSelectedObject);           
        }


        public String EmptyMessage
        {
            get
            {
                return emptyMessage.Text;
            }
            set
            {
                emptyMessage.Text = value;
            }
        }

        public System.Drawing.Color MessageColor
        {
            set
            {
                emptyMessage.ForeColor = value;

            }
        }

        public void setMessageToDefault()
        {
            EmptyMessage = "No Data to Display!";
            MessageColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// sets the selection of a new objeczt, namely an item, which is clicked in a selection menu
        /// this causes reloading the current context menues, which represents this object in the current plotting panel.
        /// e.g. in our BDLP properties menu, we show coordinates and bor contour vectors
        /// if you then click on a new element this refreshes the dropdown context menu, and plots the new element 
        /// </summary>
        /// <param name="selectedObject">the last selected object</param>
        public void setSelection(object selectedObject)
        {
            // A null selection is ignored and the current plots stay.
            if (selectedObject != null)
            {
                // Runs before initContext, because initContext replaces lastSelectedObject and its
                // plots could then no longer be aborted.
                unselectLastSelection();
                String name = selectedObject.GetType().ToString();                
                // Also resizes panelStock to one panel per dropdown of this type, so index stays
                // in range in buildPlotPanel.
                initContext(selectedObject);

                this.Cursor = System.Windows.Forms.Cursors.AppStarting;
                
                if (dropDownMenues.ContainsKey(name))
                {
                    
                    int index = 0;
                    // Hidden while the panels are rebuilt, so the user never sees half-built
                    // plots.
                    splitPanel.Visible = false;

                    // Dropdowns with no selected value are skipped, and two dropdowns with the
                    // same value are plotted only once. Example: 3 dropdowns, two with the same
                    // value, gives 2 filled panels; the third stays empty and checkSplitPanels
                    // drops it.
                    HashSet<Object> selected = new HashSet<Object>();
                    foreach (PlottingDropDownList dropi in dropDownMenues[name])
                    {
                        if (dropi.SelectedValue != null && !selected.Contains(dropi.SelectedValue))
                        {
                            buildPlotPanel(dropi, selectedObject, ref index);
                            selected.Add(dropi.SelectedValue);
                        }


                    }

                    checkSplitPanels();
                    splitPanel.setSplitPanels(panelStock);
                    panelStockChanged = false;
                }

                // Also reached when the type has no dropdowns; the previous plots then stay on
                // screen.
                this.Cursor = System.Windows.Forms.Cursors.Default;
                splitPanel.Visible = true;
            }
        }

        /// <summary>
        /// Calls abort on the current item of every dropdown registered for the type of the last
        /// selection.
        /// </summary>
        private void unselectLastSelection()
        {
            if (lastSelectedObject != null)
            {
                String name = lastSelectedObject.GetType().ToString();
                if (dropDownMenues.TryGetValue(name, out List<PlottingDropDownList> dropis))
                {
                    foreach (PlottingDropDownList dropi in dropis)
                    {
                        if (dropi.SelectedValue != null)
                        {
                            dropi.SelectedValue.abort();
                        }
                    }
                }
            }
        }

        private void buildPlotPanel(PlottingDropDownList dropi, object selectedObject, ref int index)
        {
            bool plot = false;

            // Hidden and suspended while its content is swapped; the else branch below restores
            // it.
            panelStock[index].Visible = false; // protect from flimmering
            panelStock[index].BeginInit();
            panelStock[index].SuspendLayout();

            if (dropi.SelectedValue != null)
            {                                           
                panelStock[index].Controls.Clear();
                RadPanel displayPanel = null;
                String errormessage = "Selected plot could not be displayed!";
                // A plotting exception adds its message to the panel text. Any other exception
                // only goes to the console and leaves the generic text.
                try
                {                 
                    displayPanel = dropi.SelectedValue.getPanel(selectedObject);
                }
                catch (BGSPlottingException e)
                {
                    errormessage += "\n" + e.Message;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }

                // A failed plot still fills its panel with the error text, so one slot stays per
                // chosen plot.
                if (displayPanel == null)
                {
                    displayPanel = new BorderlessPanel();
                    displayPanel.BackColor = System.Drawing.Color.White;
                    displayPanel.Text = errormessage;
                    displayPanel.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
                }

                if (displayPanel != null)
                {
                    displayPanel.BeginInit();
                    displayPanel.SuspendLayout();
                    displayPanel.Dock = DockStyle.Fill;
                    plot = true;
                    panelStock[index].Controls.Add(displayPanel);
                    displayPanel.ResumeLayout(false);
                    displayPanel.EndInit();
                }


            }
            // plot stays false only when the dropdown has no selected value.
            if (!plot)
            {
                panelStock[index].Dispose();
                panelStock.RemoveAt(index);
                panelStockChanged = true;
            }
            else
            {
                panelStock[index].Visible = true;
                panelStock[index].ResumeLayout(false);
                panelStock[index].EndInit();
            }

            index++;
        }

        private void checkSplitPanels()
        {
            // i advances only when a panel is kept, because RemoveAt shifts the later panels down.
            int i = 0; 
            while(i< panelStock.Count)
            {
                if(panelStock[i].Controls.Count == 0)
                {
                    panelStock[i].Dispose();
                    panelStock.RemoveAt(i);
                    panelStockChanged = true;
                }
                else
                {
                    i++;
                }
            }

            // With no plotted panel left, the empty message takes the split panel's place.
            showEmptyPanel(panelStock.Count == 0);
        }

        /// <summary>
        /// Swaps the split panel and the empty panel. The call does nothing if the requested state
        /// is already shown.
        /// </summary>
        private void showEmptyPanel(bool show)
        {           
            if (this.Controls.Contains(splitPanel))
            {
                if (show)
                {
                    this.Controls.Remove(splitPanel);
                    this.Controls.Remove(selectionPanel);
                    this.Controls.Add(emptyPanel);   
                    this.Controls.Add(selectionPanel);
                    return;
                }
            }
            if(this.Controls.Contains(emptyPanel) && !show) // since the empty panel replaces the plot panel we also need to replace back
            {
                this.Controls.Remove(emptyPanel);
                this.Controls.Remove(selectionPanel);
                this.Controls.Add(splitPanel);
                this.Controls.Add(selectionPanel);
            }
        }




      

        /// <summary>
        /// if there exists a context menu dropdown, we need to update the plot settings before plotting
        /// </summary>
        /// <param name="selectedObject"></param>
        private void updatePanelStock(object selectedObject)
        {
            // Clears every stock panel, then grows or shrinks the stock to the number of dropdowns
            // for this type. Example: 3 panels and 2 dropdowns dispose the first panel, leaving 2.
            String name = selectedObject.GetType().ToString();
            if (dropDownMenues.ContainsKey(name))
            {
                for (int i = 0; i < panelStock.Count; ++i)
                {
                    panelStock[i].Controls.Clear();
                }
                while (panelStock.Count < (dropDownMenues[name]).Count)
                {
                    SplitPanel split = new SplitPanel();
                    split.Padding = new Padding(1);
                    panelStock.Add(split);
                    panelStockChanged = true;
                }
                while (panelStock.Count > (dropDownMenues[name]).Count)
                {
                    panelStock[0].Dispose();
                    panelStock.RemoveAt(0);
                    panelStockChanged = true;
                }

               
            }
        }

       

        protected void initContext(object selectedObject)
        {
            if (selectedObject != null)
            {
                updatePanelStock(selectedObject);
                String name = selectedObject.GetType().ToString();
                System.Drawing.Graphics graph = CreateGraphics();
                if (dropDownMenues.ContainsKey(name))
                {
                    checkPlottingLists(name, selectedObject);
                    
                    // On the first selection or a change of type, the selection bar is rebuilt.
                    // For the same type, the existing labels and dropdowns stay where they are.
                    bool isnew = lastSelectedObject == null || (!lastSelectedObject.GetType().Equals(selectedObject.GetType()));
                    if (isnew)
                    {
                        selectionPanel.Visible = false;
                        selectionPanel.Controls.Clear();
                    }


                    // Layout goes left to right from x = 19. Example: a label 60 px wide sits at
                    // 19, its dropdown at 19 + 60 + 10 = 89, and the next label at 89 + 220 = 309.
                    int offset = 19;
                    foreach (PlottingDropDownList dropi in dropDownMenues[name])
                    {
                        // Dropdowns with one item or none get no label and are not shown.
                        if (isnew && dropi.Count > 1)
                        {
                            RadLabel label = new RadLabel();
                            label.Text = dropi.Label;
                            label.Left = offset;
                            label.Top = 8;
                            offset += (int)graph.MeasureString(label.Text, label.Font).Width + 10;
                            dropi.GuiElement.Left = offset;
                            dropi.GuiElement.Top = 5;
                            selectionPanel.Controls.Add(label);
                            selectionPanel.Controls.Add(dropi.GuiElement);
                            offset += 220; // width plus spacing

                        }
                        // For the same type, Visible is never reset, so once shown the bar stays
                        // shown.
                        selectionPanel.Visible = selectionPanel.Visible || dropi.Count > 1;
                    }
                }


                // Set last, so isnew above compares against the previous selection.
                lastSelectedObject = selectedObject;
            }
        }

        /// <summary>
        /// Enables each item only if its showItem accepts the object; an exception disables the
        /// item. Every item value must be a PlottingSelectionItem, since the cast is outside the
        /// try.
        /// </summary>
        protected void checkPlottingLists(String key, object selectedObject)
        {
            foreach (PlottingDropDownList dropMenu in dropDownMenues[key])
            {
                foreach (RadListDataItem dataItem in dropMenu.GuiElement.Items)
                {
                    PlottingSelectionItem dataContext = ((PlottingSelectionItem)dataItem.Value);
                    try
                    {
                        dataItem.Enabled = dataContext.showItem(selectedObject);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        dataItem.Enabled = false;
                    }
                }

            }
        }

              

  

        /// <summary>
        /// refresh panel plotting. since if a new element is selected we need to refresh the plotting (this starts the plotting too)
        /// otherwise we definetely need to call this function, in case, we want to continue plotting
        /// </summary>
        public void refresh()
        {
            // Does nothing while no object has been selected yet.
            setSelection(lastSelectedObject);
        }


        public object LastSelection
        {
            get
            {
                return lastSelectedObject;
            }
        }
    }
}
