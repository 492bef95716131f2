namespace ReportManager.GUIElements.ReportView
{
    partial class ReportPanel3
    {
        /// <summary>
        /// Lays the report page out in four split panels, left to right: the schema list with its
        /// options and export links, the column tree with its search box, the row filter tree, and
        /// the data view.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.reportPanelContainer = new GuiTemplates.SplitContainerTemplate();
            this.splitPanel1 = new Telerik.WinControls.UI.SplitPanel();
            this.splitPanel2 = new Telerik.WinControls.UI.SplitPanel();
            this.splitPanel3 = new Telerik.WinControls.UI.SplitPanel();
            this.splitPanel4 = new Telerik.WinControls.UI.SplitPanel();
            this.schemaPanel = new Telerik.WinControls.UI.RadPanel();
            this.schemaLabelPanel = new Telerik.WinControls.UI.RadPanel();
            this.schemaLabel = new Telerik.WinControls.UI.RadLabel();
            this.schemaListPanel = new Telerik.WinControls.UI.RadPanel();
            this.schemaTree = new Telerik.WinControls.UI.RadTreeView();
            this.radPanel1 = new Telerik.WinControls.UI.RadPanel();
            this.schemaOptionsPanel = new Telerik.WinControls.UI.RadPanel();
            this.exportPanel = new Telerik.WinControls.UI.RadPanel();
            this.columnGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.columnSearchPanel = new Telerik.WinControls.UI.RadPanel();
            this.columnSearchTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.columnTreePanel = new Telerik.WinControls.UI.RadPanel();
            this.columnSelectionTree = new Telerik.WinControls.UI.RadTreeView();
            this.filterGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.filtersPanel = new Telerik.WinControls.UI.RadPanel();
            this.rowFilterTree = new CustomFilterTree();
            this.dataViewPanel = new Telerik.WinControls.UI.RadPanel();
            this.SuspendLayout();
            //
            // schema list: title on top, tree, then the schema options and the export links
            //
            this.schemaLabel.Text = "Report Schemas";
            this.schemaLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.schemaLabelPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.schemaLabelPanel.Height = 25;
            this.schemaLabelPanel.Controls.Add(this.schemaLabel);
            this.schemaTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.schemaListPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.schemaListPanel.Controls.Add(this.schemaTree);
            this.schemaOptionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exportPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.exportPanel.Height = 50;
            this.radPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.radPanel1.Height = 180;
            this.radPanel1.Controls.Add(this.schemaOptionsPanel);
            this.radPanel1.Controls.Add(this.exportPanel);
            this.schemaPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.schemaPanel.Controls.Add(this.schemaListPanel);
            this.schemaPanel.Controls.Add(this.radPanel1);
            this.schemaPanel.Controls.Add(this.schemaLabelPanel);
            this.splitPanel1.Controls.Add(this.schemaPanel);
            this.splitPanel1.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.15F, 0F);
            //
            // columns: search box above the column tree
            //
            this.columnSearchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnSearchTextBox.NullText = "Search columns...";
            this.columnSearchPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.columnSearchPanel.Height = 26;
            this.columnSearchPanel.Padding = new System.Windows.Forms.Padding(2);
            this.columnSearchPanel.Controls.Add(this.columnSearchTextBox);
            this.columnSelectionTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnSelectionTree.CheckBoxes = true;
            this.columnSelectionTree.TriStateMode = true;
            this.columnTreePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnTreePanel.Controls.Add(this.columnSelectionTree);
            this.columnGroupBox.Title = "Columns";
            this.columnGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnGroupBox.Controls.Add(this.columnTreePanel);
            this.columnGroupBox.Controls.Add(this.columnSearchPanel);
            this.splitPanel2.Controls.Add(this.columnGroupBox);
            this.splitPanel2.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.15F, 0F);
            //
            // row filters
            //
            this.rowFilterTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rowFilterTree.CheckBoxes = true;
            this.filtersPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filtersPanel.Controls.Add(this.rowFilterTree);
            this.filterGroupBox.Title = "Row Filters";
            this.filterGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterGroupBox.Controls.Add(this.filtersPanel);
            this.splitPanel3.Controls.Add(this.filterGroupBox);
            this.splitPanel3.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.15F, 0F);
            //
            // data view
            //
            this.dataViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitPanel4.Controls.Add(this.dataViewPanel);
            this.splitPanel4.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.55F, 0F);
            //
            // reportPanelContainer
            //
            this.reportPanelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportPanelContainer.SplitPanels.Add(this.splitPanel1);
            this.reportPanelContainer.SplitPanels.Add(this.splitPanel2);
            this.reportPanelContainer.SplitPanels.Add(this.splitPanel3);
            this.reportPanelContainer.SplitPanels.Add(this.splitPanel4);
            //
            // ReportPanel3
            //
            this.Controls.Add(this.reportPanelContainer);
            this.Size = new System.Drawing.Size(1200, 600);
            this.ResumeLayout(false);
        }
    }
}
