/*
 * Provides the base report panel: a grid inside a titled group box, plus the report rows and the
 * ordered column list that subclasses render. The constructor nests the controls: the group box
 * fills this panel and the inner subPanel fills the group box, and subclasses add dataGrid to
 * subPanel. setReportable stores new rows and hands control to the subclass through
 * selectReportableChanged. columnSelection holds the current column order, getColumnStateInfo
 * merges it with saved state, and subclasses announce order changes through ColumnsOrderChanged.
 */
using CustomDataStructures;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using GuiTemplates;

namespace ReportManager.GUIElements.ReportView {
    // in case we ever need to know if movedUp or movedDown
    public class ColumnsChangedEventArgs : EventArgs {
        // empty for now
    }
    public abstract class AbstractReportView : RadPanel {

        // subclasses should set this
        protected string viewName = "";

        // populated by subclasses
        protected string reportName;

        protected GroupBoxTemplate dataGridGroupBox;
        protected GridViewTemplate dataGrid = new GridViewTemplate();
        protected List<BindableDictionary> reportCollection = new List<BindableDictionary>();
        protected List<ReportColumn> columnSelection = new List<ReportColumn>();
        protected RadPanel subPanel = new RadPanel();

        // Panel pivot list to set id backcolor on pivot table view
        protected List<string> pivotIdList = new List<string>();


        public abstract void setCurrentRowIndex(int rowIndex);

        public abstract void updateColumns(List<ReportColumn> userSelection);

        #region NOTIFICATIONS

        public event EventHandler<ColumnsChangedEventArgs> ColumnsOrderChanged;

        /// <summary>
        /// The delegate is copied to a local first, so the null check and the call use the same
        /// delegate even if a handler unsubscribes in between.
        /// </summary>
        protected virtual void OnColumnOrderChanged(ColumnsChangedEventArgs e) {
            EventHandler<ColumnsChangedEventArgs> handler = ColumnsOrderChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Both the group box and subPanel use Fill docking, so the grid a subclass adds to
        /// subPanel takes all space below the group box title.
        /// </summary>
        public AbstractReportView() {
            dataGridGroupBox = new GroupBoxTemplate();
            dataGridGroupBox.Dock = DockStyle.Fill;
            subPanel.Dock = DockStyle.Fill;
            subPanel.PanelElement.PanelBorder.Width = 0;
            dataGridGroupBox.Controls.Add(subPanel);
            this.Controls.Add(dataGridGroupBox);
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Returns 0 both when there is no current row and when the first row is current.
        /// </summary>
        public int getCurrentRowIndex() {
            if (dataGrid.CurrentRow != null) {
                return dataGrid.CurrentRow.Index;
            }
            return 0;
        }

        public void refreshData() {
            dataGrid.Refresh();
        }

        public void setColumnOrdering(bool allow) {
            dataGrid.AllowColumnReorder = allow;
        }

        /// <summary>
        /// Spaces become underscores, and the view name is appended only when it is non-empty; e.g.
        /// "Daily Totals" with view "Custom View" gives "Daily_Totals_Custom_View", and with an
        /// empty view name gives "Daily_Totals".
        /// </summary>
        public string getReportName() {
            string n = reportName.Replace(" ","_");
            string p = viewName.Replace(" ","_");
            if (!p.Equals("")) {
                return n + "_" + p;
            }
            return n;
        }

        #region OTHER GUI METHODS
     
        /// <summary>
        /// This is an overload taking a column count, not an override of object.Equals.
        /// </summary>
        public bool Equals(int colCount) {
            return dataGrid.ColumnCount == colCount;
        }
        
        /// <summary>
        /// A null or empty list is ignored; new rows are taken only when the row count or the first
        /// row's entry count differs, so 10 new rows with the same key count as the current 10
        /// leave the view unchanged. When the current list is empty the count test is already true,
        /// so reportCollection[0] is never read.
        /// </summary>
        public void setReportable(List<BindableDictionary> rc) {
            if (rc != null && rc.Count > 0) {
                if (this.reportCollection.Count != rc.Count || this.reportCollection[0].Count != rc[0].Count) {
                    reportCollection = rc;
                    selectReportableChanged();
                }
            }
        }

        /// <summary>
        /// Appends to the existing list without clearing it, so callers needing a fresh list call
        /// clear() first.
        /// </summary>
        protected void initColumnSelection(List<ReportColumn> rcList) {
            foreach (ReportColumn rc in rcList) {
                this.columnSelection.Add(rc);
            }
        }

        /// <summary>
        /// The result keeps columnSelection order. With saved state, each current column is matched
        /// by collection key to a saved entry; the saved column is used if its field name differs,
        /// otherwise the current one. Columns without a match are dropped, and a key repeated in
        /// columnSelection yields only its first column. E.g. current [A(k1), B(k2)] and saved
        /// [B'(k2)] with another field name give [B'].
        /// </summary>
        public List<ReportColumn> getColumnStateInfo(List<ReportColumn> nodestate = null) {
            HashSet<string> seen = new HashSet<string>();
            List<ReportColumn> toReturn = new List<ReportColumn>();

            foreach (ReportColumn rc in this.columnSelection) {
                if (nodestate != null) {
                    foreach (ReportColumn rc2 in nodestate) {
                        if (rc2.getCollectionKey().Equals(rc.getCollectionKey()) && !seen.Contains(rc2.getCollectionKey())) {
                            if (rc2.FieldName != rc.FieldName) {
                                toReturn.Add(rc2); // field name changed
                            } else {
                                toReturn.Add(rc); 
                            }
                            seen.Add(rc2.getCollectionKey());
                            break;
                        }
                    }
                } else {
                    toReturn.Add(rc);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Called only by setReportable after reportCollection has been replaced.
        /// </summary>
        protected abstract void selectReportableChanged();

        /// <summary>
        /// Also sets the group box title, so the title and the getReportName suffix stay the same.
        /// </summary>
        public void setViewName(string name) {
            viewName = name;
            dataGridGroupBox.Title = name;
        }

        public void setViewIcon(Icon ico) {
            if (ico != null) {
                dataGridGroupBox.HeaderImage = ico.ToBitmap();
            } else {
                dataGridGroupBox.HeaderImage = null;
            }
        }

        /// <summary>
        /// Any exception during clearing is swallowed; the column list is emptied too, so columns
        /// must be supplied again before new rows are shown.
        /// </summary>
        public void clear() {
            try {
                this.reportCollection.Clear();
                this.columnSelection.Clear();
                dataGrid.Rows.Clear();
                dataGrid.Columns.Clear();
                dataGrid.DataSource = null;
            } catch (Exception) {

            }
        }

        public void dispose() {
            if (dataGrid != null) {
                dataGrid.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// The last manifest resource name, minus its final dot-separated part, is used as the
        /// resource base name, e.g. "App.Properties.Resources.resources" becomes
        /// "App.Properties.Resources". The header changes only if the key resolves to an Icon;
        /// failures are only printed to the console.
        /// </summary>
        public void setViewIcon(string key) {
            try {
                Assembly a = Assembly.GetEntryAssembly();
                string[] resourceList = a.GetManifestResourceNames();
                if (resourceList != null && resourceList.Length > 0) {
                    string name = resourceList[resourceList.Length - 1];
                    name = name.Substring(0, name.LastIndexOf('.'));
                    ResourceManager rm = new ResourceManager(name, a);
                    Object o = rm.GetObject(key);
                    if (o != null && o is Icon) {
                        Icon ico = (Icon)o;
                        dataGridGroupBox.HeaderImage = ico.ToBitmap();
                    }
                }
            } catch (Exception e) {
                Console.WriteLine(e.Message.ToString());
            }
        }
    }
}
