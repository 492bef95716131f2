using System.Drawing;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// White grid that fills its parent, selects whole rows and offers no grouping and no new-row
    /// line; the callers turn editing and sorting on or off themselves.
    /// </summary>
    public class GridViewTemplate : RadGridView
    {
        public GridViewTemplate()
        {
            this.BackColor = Color.White;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MasterTemplate.EnableGrouping = false;
            this.MasterTemplate.AllowAddNewRow = false;
            this.MasterTemplate.SelectionMode = GridViewSelectionMode.FullRowSelect;
        }

        /// <summary>
        /// Removes the frame, for grids that sit in an already framed panel.
        /// </summary>
        public void noBorders()
        {
            this.GridViewElement.BorderWidth = 0;
        }

        /// <summary>
        /// Lets the columns share the whole width of the grid.
        /// </summary>
        public void autoFillColumns()
        {
            this.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
        }

        /// <summary>
        /// Lets the user sort the rows by a column.
        /// </summary>
        public void enableSorting()
        {
            this.EnableSorting = true;
        }

        /// <summary>
        /// Lets the user filter the rows by column values.
        /// </summary>
        public void enableFiltering()
        {
            this.EnableFiltering = true;
        }

        /// <summary>
        /// Lets the user edit the cells of the rows.
        /// </summary>
        public void enableRowEditing()
        {
            this.MasterTemplate.AllowEditRow = true;
        }
    }
}
