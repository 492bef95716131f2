/*
 * Shows the report rows in a read-only sortable grid whose columns are the ReportColumn objects in
 * columnSelection. When rows change, selectReportableChanged detaches the data source, rebuilds
 * the columns from columnSelection and then binds the rows. Dragging a column in the grid is
 * mirrored in columnSelection and raised as ColumnsOrderChanged, so both lists keep the same
 * order.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Data;
using Telerik.WinControls.Primitives;
using System.Windows.Forms;

namespace ReportManager.GUIElements.ReportView
{
    public class CustomReport : AbstractReportView {

        public CustomReport(List<ReportColumn> columnSelection, string reportIdentifer) {
            this.initColumnSelection(columnSelection);
            this.reportName = reportIdentifer;
            dataGrid.enableSorting();
            dataGrid.enableFiltering();

            // Filtering is switched on by the template and then turned off at the master template
            // with the filter row hidden.
            dataGrid.MasterTemplate.EnableFiltering = false;
            dataGrid.ShowFilteringRow = false; // for performance. we sort

            dataGrid.ShowHeaderCellButtons = false;
            dataGrid.GridViewElement.DrawBorder = false;
            dataGrid.GridViewElement.BorderWidth = 0;
            dataGrid.AllowColumnReorder = true;
            dataGrid.FilterChanged += this.dataGrid_FilterChanged;
            dataGrid.Columns.CollectionChanged += this.Columns_CollectionChanged;
            subPanel.Controls.Add(dataGrid);
        }

        /// <summary>
        /// Only events carrying both an old and a new index are treated as a move. Grid column i is
        /// columnSelection[i] because initDataGridColumns adds them in that order. E.g. [A,B,C]
        /// moved 0 to 2: removing A gives [B,C], inserting at 2 gives [B,C,A].
        /// </summary>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            int oldStartingIndex = e.OldStartingIndex;
            int newStartingIndex = e.NewStartingIndex;
            if (oldStartingIndex >= 0 && newStartingIndex >= 0) {
                ReportColumn rc = columnSelection[oldStartingIndex];
                columnSelection.RemoveAt(oldStartingIndex);
                columnSelection.Insert(newStartingIndex, rc);
                OnColumnOrderChanged(new ColumnsChangedEventArgs());
            }
        }

        private void dataGrid_FilterChanged(object sender, GridViewCollectionChangedEventArgs e) {
            var username = (GridViewTextBoxColumn)e.GridViewTemplate.Columns[1];
            var expression = username.FilterDescriptor.Expression;
            var isActive = username.PropertyFilter.ToString();
        }

        /// <summary>
        /// Existing columns are matched by field name and receive the user's visibility and header;
        /// because these objects are the grid's columns, the change shows at once. Unmatched
        /// entries are inserted at the user's index and appear only after the next rebuild. E.g.
        /// [A,B] with user [C,A] becomes [C,A,B].
        /// </summary>
        public override void updateColumns(List<ReportColumn> userSelection) {
            for (int i = 0; i < userSelection.Count; i++) {
                bool found = false;
                for (int j = 0; j < columnSelection.Count; j++) {
                    if (columnSelection[j].FieldName.Equals(userSelection[i].FieldName)) {
                        columnSelection[j].IsVisible = userSelection[i].IsVisible;
                        columnSelection[j].HeaderText = userSelection[i].HeaderText;
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    columnSelection.Insert(i, new ReportColumn(userSelection[i].getCollectionKey(), userSelection[i].FieldName,
                        userSelection[i].HeaderText, userSelection[i].IsVisible));
                }
            }
        }

        /// <summary>
        /// Columns are rebuilt while no data source is attached, and automatic generation is off,
        /// so only the columns from columnSelection appear once the rows are bound.
        /// </summary>
        protected override void selectReportableChanged() {
            dataGrid.AutoGenerateColumns = false; // this fixes some problems
            dataGrid.DataSource = null;
            this.dataGrid.Columns.Clear();
            initDataGridColumns();

            this.dataGrid.DataSource = reportCollection;
            dataGrid.Refresh(); // repaint

        }

        /// <summary>
        /// An index at or beyond the row count is ignored and the current row stays as it was.
        /// </summary>
        public override void setCurrentRowIndex(int rowIndex) {
            if (this.dataGrid != null && this.dataGrid.RowCount > 0 && rowIndex < dataGrid.RowCount) {
                this.dataGrid.MasterView.CurrentRow = this.dataGrid.Rows[rowIndex];
            }
        }

        /// <summary>
        /// Each ReportColumn object itself becomes the grid column; BestFit runs after the column
        /// is added, so the fixed width of 100 is only a starting value.
        /// </summary>
        private void initDataGridColumns() {
            foreach (ReportColumn rc in this.columnSelection) {
                GridViewDataColumn column = rc;
                column.ReadOnly = true;
                column.Width = 100;
                this.dataGrid.Columns.Add(column);
                column.BestFit();
            }

        }
    }
}
