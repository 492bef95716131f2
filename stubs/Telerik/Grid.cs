// Stand-in for Telerik UI for WinForms, written from the project's callers: the grid view over a
// System.Windows.Forms.DataGridView. Its columns (field, header, read-only, visibility) are kept
// as GridViewDataColumn objects and mirrored into DataGridView columns; cell formatting, cell
// tool tips, value changes and column moves are passed on as the grid's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Data;

namespace Telerik.WinControls.Data
{
    /// <summary>
    /// The filter of a grid column, as an expression text.
    /// </summary>
    public class FilterDescriptor
    {
        public string Expression { get; set; }

        public override string ToString()
        {
            return Expression ?? "";
        }
    }
}

namespace Telerik.WinControls.UI
{
    public class TableViewDefinition
    {
    }

    /// <summary>
    /// A column of a grid: the bound field, its header and whether it is shown and editable.
    /// </summary>
    public class GridViewDataColumn
    {
        private string fieldName = "";
        private string headerText = "";
        private string name = "";
        private bool readOnly;
        private bool isVisible = true;
        private int width = 100;
        private FilterDescriptor filterDescriptor;
        internal DataGridViewColumn viewColumn;
        internal RadGridView owner;
        internal bool bestFitPending;

        public GridViewDataColumn()
        {
            FilterDescriptor = new FilterDescriptor();
        }

        internal GridViewDataColumn(string fieldName) : this()
        {
            FieldName = fieldName;
        }

        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value ?? "";
                if (string.IsNullOrEmpty(name))
                {
                    name = fieldName;
                }
                if (string.IsNullOrEmpty(headerText))
                {
                    headerText = fieldName;
                }
                Apply();
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value ?? "";
                Apply();
            }
        }

        public string HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value ?? "";
                Apply();
            }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                Apply();
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                Apply();
            }
        }

        public int Width
        {
            get { return viewColumn != null ? viewColumn.Width : width; }
            set
            {
                width = value;
                Apply();
            }
        }

        public int Index
        {
            get { return owner != null ? owner.Columns.IndexOf(this) : -1; }
        }

        public FilterDescriptor FilterDescriptor
        {
            get { return filterDescriptor; }
            set
            {
                // Setting a filter here only raises FilterChanged and the rows stay as they are,
                // unlike Telerik, where a column's filter hides the rows that do not match it
                // (with filtering enabled).
                filterDescriptor = value;
                if (owner != null)
                {
                    owner.RaiseFilterChanged();
                }
            }
        }

        public FilterDescriptor PropertyFilter
        {
            get { return FilterDescriptor; }
        }

        /// <summary>
        /// Fits the column to its header and cells (Mono's GetPreferredWidth only gives the
        /// minimum width); asked before the grid's rows are bound, it fits once they are.
        /// </summary>
        public void BestFit()
        {
            if (viewColumn != null)
            {
                bestFitPending = viewColumn.DataGridView.RowCount == 0;
                viewColumn.DataGridView.AutoResizeColumn(viewColumn.Index, DataGridViewAutoSizeColumnMode.AllCells);
                width = viewColumn.Width;
            }
        }

        internal virtual DataGridViewColumn CreateViewColumn()
        {
            return new DataGridViewTextBoxColumn();
        }

        internal void Apply()
        {
            if (viewColumn == null)
            {
                return;
            }
            viewColumn.DataPropertyName = fieldName;
            viewColumn.Name = name;
            viewColumn.HeaderText = headerText;
            viewColumn.ReadOnly = readOnly;
            viewColumn.Visible = isVisible;
            viewColumn.Width = width;
        }
    }

    public class GridViewTextBoxColumn : GridViewDataColumn
    {
        public GridViewTextBoxColumn()
        {
        }

        internal GridViewTextBoxColumn(string fieldName) : base(fieldName)
        {
        }
    }

    public class GridViewCheckBoxColumn : GridViewDataColumn
    {
        public GridViewCheckBoxColumn()
        {
        }

        internal GridViewCheckBoxColumn(string fieldName) : base(fieldName)
        {
        }

        internal override DataGridViewColumn CreateViewColumn()
        {
            return new DataGridViewCheckBoxColumn();
        }
    }

    /// <summary>
    /// The columns of a grid; CollectionChanged reports added, removed and moved columns.
    /// </summary>
    public class GridViewColumnCollection : Collection<GridViewDataColumn>
    {
        private readonly RadGridView owner;

        internal GridViewColumnCollection(RadGridView owner)
        {
            this.owner = owner;
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;

        internal void RaiseMoved(int oldIndex, int newIndex)
        {
            if (CollectionChanged != null)
            {
                NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, new[] { this[newIndex] });
                e.OldStartingIndex = oldIndex;
                e.NewStartingIndex = newIndex;
                CollectionChanged(this, e);
            }
        }

        internal void MoveSilently(int oldIndex, int newIndex)
        {
            GridViewDataColumn column = Items[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, column);
        }

        protected override void InsertItem(int index, GridViewDataColumn item)
        {
            base.InsertItem(index, item);
            owner.ColumnAdded(item, index);
            Raise(NotifyCollectionChangedAction.Add, item, index);
        }

        protected override void RemoveItem(int index)
        {
            GridViewDataColumn item = this[index];
            base.RemoveItem(index);
            owner.ColumnRemoved(item);
            Raise(NotifyCollectionChangedAction.Remove, item, index);
        }

        protected override void SetItem(int index, GridViewDataColumn item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            List<GridViewDataColumn> old = Items.ToList();
            base.ClearItems();
            foreach (GridViewDataColumn column in old)
            {
                owner.ColumnRemoved(column);
            }
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset, old));
            }
        }

        private void Raise(NotifyCollectionChangedAction action, GridViewDataColumn item, int index)
        {
            if (CollectionChanged != null)
            {
                NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(action, new[] { item });
                if (action == NotifyCollectionChangedAction.Add)
                {
                    e.NewStartingIndex = index;
                }
                else
                {
                    e.OldStartingIndex = index;
                }
                CollectionChanged(this, e);
            }
        }
    }

    /// <summary>
    /// A row of a grid.
    /// </summary>
    public class GridViewRowInfo
    {
        internal GridViewRowInfo(DataGridViewRow row)
        {
            ViewRow = row;
        }

        internal DataGridViewRow ViewRow { get; private set; }

        public int Index
        {
            get { return ViewRow.Index; }
        }

        public object DataBoundItem
        {
            get { return ViewRow.DataBoundItem; }
        }

        public override bool Equals(object obj)
        {
            GridViewRowInfo other = obj as GridViewRowInfo;
            return other != null && other.ViewRow == ViewRow;
        }

        public override int GetHashCode()
        {
            return ViewRow.GetHashCode();
        }
    }

    public class GridViewDataRowInfo : GridViewRowInfo
    {
        internal GridViewDataRowInfo(DataGridViewRow row) : base(row)
        {
        }
    }

    public class GridViewRowCollection
    {
        private readonly DataGridView grid;

        internal GridViewRowCollection(DataGridView grid)
        {
            this.grid = grid;
        }

        public GridViewRowInfo this[int index]
        {
            // Each access wraps the DataGridView row in a new object, unlike Telerik, which hands
            // back the same row object each time; callers comparing rows rely on Equals, which
            // goes by the wrapped row.
            get { return new GridViewDataRowInfo(grid.Rows[index]); }
        }

        /// <summary>
        /// Removes all rows; a bound grid lets go of its data source.
        /// </summary>
        public void Clear()
        {
            if (grid.DataSource != null)
            {
                grid.DataSource = null;
            }
            else
            {
                grid.Rows.Clear();
            }
        }
    }

    /// <summary>
    /// The element of one row during cell formatting.
    /// </summary>
    public class GridRowElement : LightVisualElement
    {
        internal GridRowElement(GridViewRowInfo data)
        {
            Data = data;
        }

        public GridViewRowInfo Data { get; private set; }
    }

    /// <summary>
    /// The element of one cell during cell formatting: its value and the text, tool tip and
    /// colours the handlers give it.
    /// </summary>
    public class GridCellElement : LightVisualElement
    {
        internal GridCellElement(GridViewRowInfo row, object value)
        {
            RowElement = new GridRowElement(row);
            Value = value;
            Text = value != null ? value.ToString() : "";
        }

        public GridRowElement RowElement { get; private set; }

        public object Value { get; private set; }
    }

    public delegate void CellFormattingEventHandler(object sender, CellFormattingEventArgs e);

    public class CellFormattingEventArgs : EventArgs
    {
        internal CellFormattingEventArgs(GridCellElement cellElement)
        {
            CellElement = cellElement;
        }

        public GridCellElement CellElement { get; private set; }

        public GridViewRowInfo Row
        {
            get { return CellElement.RowElement.Data; }
        }
    }

    public class GridViewCellEventArgs : EventArgs
    {
        internal GridViewCellEventArgs()
        {
        }
    }

    public class CellValidatingEventArgs : CancelEventArgs
    {
        internal CellValidatingEventArgs()
        {
        }
    }

    public class GridViewCollectionChangedEventArgs : EventArgs
    {
        internal GridViewCollectionChangedEventArgs(MasterGridViewTemplate template)
        {
            GridViewTemplate = template;
        }

        public MasterGridViewTemplate GridViewTemplate { get; private set; }
    }

    /// <summary>
    /// The grid-wide settings: what the user may do and how rows are selected.
    /// </summary>
    public class MasterGridViewTemplate : ISupportInitialize
    {
        private readonly RadGridView owner;

        internal MasterGridViewTemplate(RadGridView owner)
        {
            this.owner = owner;
        }

        public GridViewColumnCollection Columns
        {
            get { return owner.Columns; }
        }

        public bool AllowAddNewRow
        {
            get { return owner.View.AllowUserToAddRows; }
            set { owner.View.AllowUserToAddRows = value; }
        }

        public bool AllowDeleteRow
        {
            get { return owner.View.AllowUserToDeleteRows; }
            set { owner.View.AllowUserToDeleteRows = value; }
        }

        public bool AllowEditRow
        {
            get { return !owner.View.ReadOnly; }
            set { owner.View.ReadOnly = !value; }
        }

        public bool AllowColumnReorder
        {
            get { return owner.View.AllowUserToOrderColumns; }
            set { owner.View.AllowUserToOrderColumns = value; }
        }

        /// <summary>
        /// Only stored: no column header context menu appears in this stub whatever the value,
        /// unlike Telerik, where true (its default) gives a menu on right-clicking a column header.
        /// </summary>
        public bool AllowColumnHeaderContextMenu { get; set; }

        /// <summary>
        /// Only stored: rows are never grouped here, unlike Telerik, where true lets the user group
        /// rows by dragging column headers to the group panel.
        /// </summary>
        public bool EnableGrouping { get; set; }

        /// <summary>
        /// Only stored: nothing is filtered and no filter row appears in this stub, unlike Telerik,
        /// where true turns on filtering by the columns' filters.
        /// </summary>
        public bool EnableFiltering { get; set; }

        public bool EnableSorting
        {
            get { return owner.sortingEnabled; }
            set
            {
                owner.sortingEnabled = value;
                foreach (DataGridViewColumn column in owner.View.Columns)
                {
                    column.SortMode = value ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
                }
            }
        }

        public GridViewSelectionMode SelectionMode
        {
            get { return owner.View.SelectionMode == DataGridViewSelectionMode.FullRowSelect ? GridViewSelectionMode.FullRowSelect : GridViewSelectionMode.CellSelect; }
            set { owner.View.SelectionMode = value == GridViewSelectionMode.FullRowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect; }
        }

        /// <summary>
        /// Only stored: the grid stays a plain table whatever definition is set, unlike Telerik,
        /// where the definition switches the grid's view.
        /// </summary>
        public TableViewDefinition ViewDefinition { get; set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    /// <summary>
    /// The element of a grid: its border and its group panel.
    /// </summary>
    public class RadGridViewElement : LightVisualElement
    {
        private readonly LightVisualElement groupPanelElement = new LightVisualElement();

        internal RadGridViewElement()
        {
            DrawBorder = true;
            Children.Add(groupPanelElement);
        }

        public LightVisualElement GroupPanelElement
        {
            get { return groupPanelElement; }
        }
    }

    /// <summary>
    /// The vertical position of a grid, counted in rows.
    /// </summary>
    public class GridScrollBar
    {
        private readonly DataGridView grid;

        internal GridScrollBar(DataGridView grid)
        {
            this.grid = grid;
        }

        public int Value
        {
            get { return Math.Max(0, grid.FirstDisplayedScrollingRowIndex); }
            set
            {
                if (value >= 0 && value < grid.Rows.Count)
                {
                    grid.FirstDisplayedScrollingRowIndex = value;
                }
            }
        }
    }

    public class GridTableElement : LightVisualElement
    {
        internal GridTableElement(DataGridView grid)
        {
            VScrollBar = new GridScrollBar(grid);
        }

        public GridScrollBar VScrollBar { get; private set; }
    }

    /// <summary>
    /// The current row of a grid.
    /// </summary>
    public class GridViewInfo
    {
        private readonly DataGridView grid;

        internal GridViewInfo(DataGridView grid)
        {
            this.grid = grid;
        }

        public GridViewRowInfo CurrentRow
        {
            get { return grid.CurrentRow != null ? new GridViewDataRowInfo(grid.CurrentRow) : null; }
            set
            {
                if (value == null)
                {
                    grid.CurrentCell = null;
                    return;
                }
                DataGridViewCell cell = value.ViewRow.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                if (cell != null)
                {
                    grid.CurrentCell = cell;
                }
            }
        }
    }

    /// <summary>
    /// A grid over a DataGridView.
    /// </summary>
    public class RadGridView : RadControl
    {
        private readonly DataGridView grid = new DataGridView();
        private readonly GridViewColumnCollection columns;
        private readonly MasterGridViewTemplate masterTemplate;
        private readonly RadGridViewElement gridViewElement = new RadGridViewElement();
        private readonly GridTableElement tableElement;
        private readonly GridViewRowCollection rows;
        private readonly GridViewInfo masterView;
        private readonly ToolTip toolTip = new ToolTip();
        private object dataSource;
        private bool autoGenerateColumns = true;
        private bool syncingColumns;
        internal bool sortingEnabled = true;

        public RadGridView()
        {
            columns = new GridViewColumnCollection(this);
            masterTemplate = new MasterGridViewTemplate(this);
            tableElement = new GridTableElement(grid);
            rows = new GridViewRowCollection(grid);
            masterView = new GridViewInfo(grid);
            RootElement.Children.Add(gridViewElement);
            gridViewElement.Children.Add(tableElement);
            grid.AutoGenerateColumns = false;
            grid.BackgroundColor = Color.White;
            grid.RowHeadersVisible = false;
            // This makes "add new row" off by default in this stub, unlike Telerik, where
            // AllowAddNewRow starts true and shows a new-row line at the top.
            grid.AllowUserToAddRows = false;
            grid.AllowUserToResizeRows = false;
            grid.ShowCellToolTips = false;
            grid.BorderStyle = BorderStyle.FixedSingle;
            grid.CellFormatting += Grid_CellFormatting;
            grid.CellMouseEnter += Grid_CellMouseEnter;
            grid.ColumnDisplayIndexChanged += Grid_ColumnDisplayIndexChanged;
            grid.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (grid.IsCurrentCellDirty && grid.CurrentCell is DataGridViewCheckBoxCell)
                {
                    grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            grid.DataError += (s, e) => e.ThrowException = false;
            grid.DataBindingComplete += (s, e) =>
            {
                foreach (GridViewDataColumn column in columns.Where(c => c.bestFitPending))
                {
                    column.BestFit();
                }
            };
            Host(grid);
        }

        internal DataGridView View
        {
            get { return grid; }
        }

        public MasterGridViewTemplate MasterTemplate
        {
            get { return masterTemplate; }
        }

        public GridViewInfo MasterView
        {
            get { return masterView; }
        }

        public RadGridViewElement GridViewElement
        {
            get { return gridViewElement; }
        }

        public GridTableElement TableElement
        {
            get { return tableElement; }
        }

        public GridViewColumnCollection Columns
        {
            get { return columns; }
        }

        public GridViewRowCollection Rows
        {
            get { return rows; }
        }

        public int RowCount
        {
            get { return grid.Rows.Count; }
        }

        public int ColumnCount
        {
            get { return columns.Count; }
        }

        public GridViewRowInfo CurrentRow
        {
            get { return masterView.CurrentRow; }
            set { masterView.CurrentRow = value; }
        }

        public GridViewDataColumn CurrentColumn
        {
            get { return grid.CurrentCell != null ? ColumnFor(grid.Columns[grid.CurrentCell.ColumnIndex]) : null; }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                if (value != null && autoGenerateColumns && columns.Count == 0)
                {
                    GenerateColumns(value);
                }
                object bindable = value is IListSource ? ((IListSource)value).GetList() : value;
                if (value != null && !(value is IList) && !(value is IListSource) && value is IEnumerable)
                {
                    bindable = ((IEnumerable)value).Cast<object>().ToList();
                }
                IList list = bindable as IList;
                if (list != null && !(list is ITypedList) && list.Count > 0 && list[0] is ICustomTypeDescriptor)
                {
                    bindable = new DescribedItemList(list);
                }
                grid.DataSource = bindable;
            }
        }

        public bool AutoGenerateColumns
        {
            get { return autoGenerateColumns; }
            set { autoGenerateColumns = value; }
        }

        public bool ReadOnly
        {
            get { return grid.ReadOnly; }
            set { grid.ReadOnly = value; }
        }

        public bool AllowEditRow
        {
            get { return masterTemplate.AllowEditRow; }
            set { masterTemplate.AllowEditRow = value; }
        }

        public bool AllowColumnReorder
        {
            get { return masterTemplate.AllowColumnReorder; }
            set { masterTemplate.AllowColumnReorder = value; }
        }

        public bool EnableSorting
        {
            get { return masterTemplate.EnableSorting; }
            set { masterTemplate.EnableSorting = value; }
        }

        public bool EnableFiltering
        {
            get { return masterTemplate.EnableFiltering; }
            set { masterTemplate.EnableFiltering = value; }
        }

        /// <summary>
        /// Only stored: no filtering row is shown here, unlike Telerik, where it shows the filter
        /// row when filtering is enabled.
        /// </summary>
        public bool ShowFilteringRow { get; set; }

        /// <summary>
        /// Only stored: headers get no filter buttons here, unlike Telerik, where true shows a
        /// filter button in each column header when filtering is enabled.
        /// </summary>
        public bool ShowHeaderCellButtons { get; set; }

        public event CellFormattingEventHandler CellFormatting;

        public event CellFormattingEventHandler ViewCellFormatting;

        public event ToolTipTextNeededEventHandler ToolTipTextNeeded;

        public event EventHandler<GridViewCollectionChangedEventArgs> FilterChanged;

        internal void RaiseFilterChanged()
        {
            if (FilterChanged != null)
            {
                FilterChanged(this, new GridViewCollectionChangedEventArgs(masterTemplate));
            }
        }

        public void BeginUpdate()
        {
            grid.SuspendLayout();
        }

        public void EndUpdate()
        {
            grid.ResumeLayout();
            grid.Invalidate();
        }

        public void BestFitColumns()
        {
            grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// The mode argument is ignored and only the displayed cells are measured, unlike Telerik,
        /// which fits by the mode given (header cells, all cells and so on).
        /// </summary>
        public void BestFitColumns(BestFitColumnMode mode)
        {
            grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
        }

        /// <summary>
        /// With Fill the columns share the width of the grid.
        /// </summary>
        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get { return grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill ? GridViewAutoSizeColumnsMode.Fill : GridViewAutoSizeColumnsMode.None; }
            set { grid.AutoSizeColumnsMode = value == GridViewAutoSizeColumnsMode.Fill ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None; }
        }

        /// <summary>
        /// Rows that describe their own columns (ICustomTypeDescriptor), bound with the first
        /// row's properties as the grid does on Windows; Mono's binding would take the row type's.
        /// </summary>
        private class DescribedItemList : List<object>, ITypedList
        {
            public DescribedItemList(IList rows) : base(rows.Cast<object>())
            {
            }

            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                return TypeDescriptor.GetProperties(this[0]);
            }

            public string GetListName(PropertyDescriptor[] listAccessors)
            {
                return "";
            }
        }

        /// <summary>
        /// One text column (check box column for bool) per property of the first item (of the
        /// items' type when there is none), so that rows that describe themselves give theirs.
        /// </summary>
        private void GenerateColumns(object source)
        {
            IEnumerable items = source as IEnumerable;
            IListSource listSource = source as IListSource;
            if (listSource != null)
            {
                items = listSource.GetList();
            }
            if (items == null)
            {
                return;
            }
            PropertyDescriptorCollection properties = null;
            ITypedList typed = items as ITypedList;
            if (typed != null)
            {
                properties = typed.GetItemProperties(null);
            }
            else
            {
                object first = items.Cast<object>().FirstOrDefault();
                Type itemType = first != null ? first.GetType() : ItemType(items.GetType());
                if (itemType != null)
                {
                    properties = first != null ? TypeDescriptor.GetProperties(first) : TypeDescriptor.GetProperties(itemType);
                }
            }
            if (properties == null)
            {
                return;
            }
            foreach (PropertyDescriptor property in properties)
            {
                if (!property.IsBrowsable)
                {
                    continue;
                }
                GridViewDataColumn column = property.PropertyType == typeof(bool)
                    ? (GridViewDataColumn)new GridViewCheckBoxColumn(property.Name)
                    : new GridViewTextBoxColumn(property.Name);
                column.HeaderText = property.DisplayName;
                column.ReadOnly = property.IsReadOnly;
                columns.Add(column);
            }
        }

        private static Type ItemType(Type listType)
        {
            Type enumerable = listType.GetInterfaces().Concat(new[] { listType })
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable != null ? enumerable.GetGenericArguments()[0] : null;
        }

        internal void ColumnAdded(GridViewDataColumn column, int index)
        {
            column.owner = this;
            DataGridViewColumn viewColumn = column.CreateViewColumn();
            viewColumn.SortMode = sortingEnabled ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
            column.viewColumn = viewColumn;
            column.Apply();
            syncingColumns = true;
            grid.Columns.Insert(Math.Min(index, grid.Columns.Count), viewColumn);
            syncingColumns = false;
        }

        internal void ColumnRemoved(GridViewDataColumn column)
        {
            if (column.viewColumn != null && grid.Columns.Contains(column.viewColumn))
            {
                syncingColumns = true;
                grid.Columns.Remove(column.viewColumn);
                syncingColumns = false;
            }
            column.viewColumn = null;
            column.owner = null;
        }

        private GridViewDataColumn ColumnFor(DataGridViewColumn viewColumn)
        {
            return columns.FirstOrDefault(c => c.viewColumn == viewColumn);
        }

        private void Grid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (syncingColumns)
            {
                return;
            }
            GridViewDataColumn column = ColumnFor(e.Column);
            if (column == null)
            {
                return;
            }
            int oldIndex = columns.IndexOf(column);
            int newIndex = Math.Min(e.Column.DisplayIndex, columns.Count - 1);
            if (oldIndex != newIndex && oldIndex >= 0)
            {
                columns.MoveSilently(oldIndex, newIndex);
                columns.RaiseMoved(oldIndex, newIndex);
            }
        }

        private GridCellElement CellElement(int rowIndex, int columnIndex, object value)
        {
            return new GridCellElement(new GridViewDataRowInfo(grid.Rows[rowIndex]), value);
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only data cells reach the handlers here, since headers come with a negative row
            // index, unlike Telerik, where ViewCellFormatting also fires for header and other
            // non-data cells.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || (CellFormatting == null && ViewCellFormatting == null))
            {
                return;
            }
            // A new element is built for every formatting call, so colours, fonts or tool tips set
            // for one cell never carry over to another. Telerik reuses cell elements as the grid
            // scrolls, so there a setting stays until a handler resets it.
            GridCellElement element = CellElement(e.RowIndex, e.ColumnIndex, grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            string before = element.Text;
            CellFormattingEventArgs args = new CellFormattingEventArgs(element);
            if (ViewCellFormatting != null)
            {
                ViewCellFormatting(this, args);
            }
            if (CellFormatting != null)
            {
                CellFormatting(this, args);
            }
            DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            cell.ToolTipText = element.ToolTipText ?? "";
            if (element.Text != before && !(cell is DataGridViewCheckBoxCell))
            {
                e.Value = element.Text;
                e.FormattingApplied = true;
            }
            if (!element.ForeColor.IsEmpty)
            {
                e.CellStyle.ForeColor = element.ForeColor;
            }
            if (!element.BackColor.IsEmpty)
            {
                e.CellStyle.BackColor = element.BackColor;
            }
            if (element.HasFont)
            {
                e.CellStyle.Font = element.Font;
            }
            if (element.Padding != Padding.Empty)
            {
                e.CellStyle.Padding = element.Padding;
            }
        }

        private void Grid_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            string text = null;
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                text = grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText;
                ToolTipTextNeededEventArgs args = new ToolTipTextNeededEventArgs(toolTip, text);
                if (ToolTipTextNeeded != null)
                {
                    ToolTipTextNeeded(this, args);
                }
                text = args.ToolTipText;
            }
            toolTip.SetToolTip(grid, string.IsNullOrEmpty(text) ? null : text);
        }

        internal override void ElementChanged()
        {
            grid.BorderStyle = gridViewElement.DrawBorder && gridViewElement.BorderWidth > 0 ? BorderStyle.FixedSingle : BorderStyle.None;
            base.ElementChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
