namespace ModificationDesigner
{
    public partial class ModificationDesignerPanel : GuiTemplates.SplitPanelTemplate
    {
        #region Required Designer Variables
        #endregion

        private Telerik.WinControls.UI.RadPanel scrollablePanel;
        private Telerik.WinControls.UI.RadLabel descriptionLabel;
        private Telerik.WinControls.UI.RadTextBox descriptionTextBox;
        private Telerik.WinControls.UI.RadLabel compositionLabel;
        private Telerik.WinControls.UI.RadTextBox compostionTextBox;
        private Telerik.WinControls.UI.RadLabel positionLabel;
        private Telerik.WinControls.UI.RadDropDownList positionDropDownList;
        private Telerik.WinControls.UI.RadLabel typeLabel;
        private Telerik.WinControls.UI.RadDropDownList typeDropDownList;
        private Telerik.WinControls.UI.RadLabel siteLabel;
        public Telerik.WinControls.UI.RadTreeView siteTreeView;
        private Telerik.WinControls.UI.RadLabel neutralLossesLabel;
        private Telerik.WinControls.UI.RadTreeView neutralLossesTreeView;
        private Telerik.WinControls.UI.RadTreeNode addNLNode;
        private Telerik.WinControls.UI.RadLabel diagnosticPeaksLabel;
        private Telerik.WinControls.UI.RadTreeView diagnosticPeaksTreeView;
        private Telerik.WinControls.UI.RadTreeNode addDPNode;
        private Telerik.WinControls.UI.RadLabel synonymKeyLabel;
        private Telerik.WinControls.UI.RadTreeView synonymKeyTreeView;
        private Telerik.WinControls.UI.RadTreeNode addSynonymNode;

        public ModificationDesignerPanel()
        {
            this.scrollablePanel = new Telerik.WinControls.UI.RadPanel();
            this.descriptionLabel = new Telerik.WinControls.UI.RadLabel();
            this.descriptionTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.compositionLabel = new Telerik.WinControls.UI.RadLabel();
            this.compostionTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.positionLabel = new Telerik.WinControls.UI.RadLabel();
            this.positionDropDownList = new Telerik.WinControls.UI.RadDropDownList();
            this.typeLabel = new Telerik.WinControls.UI.RadLabel();
            this.typeDropDownList = new Telerik.WinControls.UI.RadDropDownList();
            this.siteLabel = new Telerik.WinControls.UI.RadLabel();
            this.siteTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.neutralLossesLabel = new Telerik.WinControls.UI.RadLabel();
            this.neutralLossesTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.addNLNode = new Telerik.WinControls.UI.RadTreeNode("Add neutral loss");
            this.diagnosticPeaksLabel = new Telerik.WinControls.UI.RadLabel();
            this.diagnosticPeaksTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.addDPNode = new Telerik.WinControls.UI.RadTreeNode("Add diagnostic peak");
            this.synonymKeyLabel = new Telerik.WinControls.UI.RadLabel();
            this.synonymKeyTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.addSynonymNode = new Telerik.WinControls.UI.RadTreeNode("Add Synonym");

            this.BeginInit();
            this.SuspendLayout();

            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.BackColor = System.Drawing.Color.White;

            // 
            // scrollablePanel
            // 

            this.scrollablePanel.AutoScroll = true;

            this.scrollablePanel.PanelElement.PanelBorder.BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            this.scrollablePanel.PanelElement.PanelBorder.TopWidth = 0;
            this.scrollablePanel.PanelElement.PanelBorder.RightWidth = 0;
            this.scrollablePanel.PanelElement.PanelBorder.BottomWidth = 0;
            this.scrollablePanel.PanelElement.PanelBorder.LeftWidth = 1;
            this.scrollablePanel.PanelElement.PanelBorder.LeftColor = GuiTemplates.TemplateColors.BORDER_DARK;

            //DESCRIPTION

            this.descriptionLabel.Text = "Description";
            this.descriptionLabel.Location = new System.Drawing.Point(LABEL_X, DESC_Y);
            this.descriptionLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(descriptionLabel);

            this.descriptionTextBox.Location = new System.Drawing.Point(FIELDS_X, DESC_Y);
            this.descriptionTextBox.Size = new System.Drawing.Size(FIELDS_WIDTH, LABEL_HEIGHT * 2);
            this.descriptionTextBox.Dock = System.Windows.Forms.DockStyle.None;
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.WordWrap = true;
            this.descriptionTextBox.MaxLength = 2000;
            this.descriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.descriptionTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.control_Changed);
            this.scrollablePanel.Controls.Add(descriptionTextBox);

            //COMPOSITION

            this.compositionLabel.Text = "Composition";
            this.compositionLabel.Location = new System.Drawing.Point(LABEL_X, COMP_Y);
            this.compositionLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(compositionLabel);

            this.compostionTextBox.Location = new System.Drawing.Point(FIELDS_X, COMP_Y);
            this.compostionTextBox.Size = new System.Drawing.Size(FIELDS_WIDTH, LABEL_HEIGHT);
            this.compostionTextBox.Dock = System.Windows.Forms.DockStyle.None;
            this.compostionTextBox.Multiline = false;
            this.compostionTextBox.WordWrap = true;
            this.compostionTextBox.MaxLength = 100;
            this.compostionTextBox.TextChanged += new System.EventHandler(this.control_Changed);
            this.compostionTextBox.Click += new System.EventHandler(this.EditComposition);
            this.scrollablePanel.Controls.Add(compostionTextBox);

            //POSITION

            this.positionLabel.Text = "Position";
            this.positionLabel.Location = new System.Drawing.Point(LABEL_X, POS_Y);
            this.positionLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(positionLabel);

            this.positionDropDownList.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.positionDropDownList.Location = new System.Drawing.Point(FIELDS_X, POS_Y);
            this.positionDropDownList.Size = new System.Drawing.Size(FIELDS_WIDTH, LABEL_HEIGHT);
            this.positionDropDownList.Dock = System.Windows.Forms.DockStyle.None;
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Anywhere"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Any N-terminal"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Any C-terminal"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Protein N-terminal"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Protein C-terminal"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Not C-terminal"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Not N-terminal"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Not terminal"));
            this.positionDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Any terminal"));
            this.positionDropDownList.SelectedIndexChanging += new Telerik.WinControls.UI.Data.PositionChangingEventHandler(this.control_Changed);
            this.scrollablePanel.Controls.Add(positionDropDownList);

            //TYPE

            this.typeLabel.Text = "Type";
            this.typeLabel.Location = new System.Drawing.Point(LABEL_X, TYPE_Y);
            this.typeLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(typeLabel);

            this.typeDropDownList.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.typeDropDownList.Location = new System.Drawing.Point(FIELDS_X, TYPE_Y);
            this.typeDropDownList.Size = new System.Drawing.Size(FIELDS_WIDTH, LABEL_HEIGHT);
            this.typeDropDownList.Dock = System.Windows.Forms.DockStyle.None;
            this.typeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Standard"));
            this.typeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Label"));
            this.typeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Isobaric label"));
            this.typeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Substitution"));
            this.typeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Glycan"));
            this.typeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem("Cleaved crosslink"));
            this.typeDropDownList.SelectedIndexChanging += new Telerik.WinControls.UI.Data.PositionChangingEventHandler(this.control_Changed);
            this.scrollablePanel.Controls.Add(typeDropDownList);

            //SITES

            this.siteLabel.Text = "Site";
            this.siteLabel.Location = new System.Drawing.Point(LABEL_X, SITE_Y);
            this.siteLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(siteLabel);

            this.siteTreeView.Location = new System.Drawing.Point(FIELDS_X, SITE_Y);
            this.siteTreeView.Size = new System.Drawing.Size(FIELDS_WIDTH, 180);
            this.siteTreeView.Dock = System.Windows.Forms.DockStyle.None;
            this.siteTreeView.TreeIndent = 0;
            this.siteTreeView.CheckBoxes = true;
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("A"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("C"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("D"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("E"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("F"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("G"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("H"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("I"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("K"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("L"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("M"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("N"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("P"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("Q"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("R"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("S"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("T"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("V"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("W"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("Y"));
            this.siteTreeView.Nodes.Add(new Telerik.WinControls.UI.RadTreeNode("_"));
            this.siteTreeView.NodeCheckedChanging += new Telerik.WinControls.UI.RadTreeView.RadTreeViewCancelEventHandler(this.control_Changed);
            this.siteTreeView.SelectedNodeChanging += new Telerik.WinControls.UI.RadTreeView.RadTreeViewCancelEventHandler(this.siteTreeView_SelectedNodeChanging);
            this.siteTreeView.SelectedNodeChanged += new Telerik.WinControls.UI.RadTreeView.RadTreeViewEventHandler(this.siteTreeView_SelectedNodeChanged);
            this.siteTreeView.NodeCheckedChanged += new Telerik.WinControls.UI.TreeNodeCheckedEventHandler(this.siteTreeView_NodeCheckedChanged);
            this.scrollablePanel.Controls.Add(siteTreeView);

            //// 
            // neutralLosses label
            // 

            this.neutralLossesLabel.Text = "Neutral Losses";
            this.neutralLossesLabel.Location = new System.Drawing.Point(LABEL_SEC_X, SITE_Y);
            this.neutralLossesLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(neutralLossesLabel);

            //// 
            // neutralLosses left tree view
            // 

            this.neutralLossesTreeView.Location = new System.Drawing.Point(FIELD_SEC_X, SITE_Y);
            this.neutralLossesTreeView.Size = new System.Drawing.Size(FIELDS_WIDTH, COMP_Y);
            this.neutralLossesTreeView.Dock = System.Windows.Forms.DockStyle.None;
            this.neutralLossesTreeView.Nodes.Add(addNLNode);
            this.addNLNode.Enabled = false;
            this.neutralLossesTreeView.TreeIndent = 0;
            this.neutralLossesTreeView.NodeMouseDoubleClick += new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(this.neutralLosses_NodeMouseDoubleClick);
            this.neutralLossesTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.neutralLosses_KeyDown);
            this.scrollablePanel.Controls.Add(neutralLossesTreeView);

            // 
            // diagnosticPeaks label
            // 

            this.diagnosticPeaksLabel.Text = "Diagnostic Peaks";
            this.diagnosticPeaksLabel.Location = new System.Drawing.Point(LABEL_SEC_X, PEAK_Y);
            this.diagnosticPeaksLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(diagnosticPeaksLabel);

            // 
            // diagnosticPeaks left tree view
            // 

            this.diagnosticPeaksTreeView.Location = new System.Drawing.Point(FIELD_SEC_X, PEAK_Y);
            this.diagnosticPeaksTreeView.Size = new System.Drawing.Size(FIELDS_WIDTH, COMP_Y);
            this.diagnosticPeaksTreeView.Dock = System.Windows.Forms.DockStyle.None;
            this.diagnosticPeaksTreeView.Nodes.Add(addDPNode);
            this.addDPNode.Enabled = false;
            this.diagnosticPeaksTreeView.TreeIndent = 0;
            this.diagnosticPeaksTreeView.NodeMouseDoubleClick += new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(this.diagnosticPeaks_NodeMouseDoubleClick);
            this.diagnosticPeaksTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.diagnosticPeaks_KeyDown);
            this.scrollablePanel.Controls.Add(this.diagnosticPeaksTreeView);

            //// 
            // Synonym label
            // 

            this.synonymKeyLabel.Text = "Synonyms";
            this.synonymKeyLabel.Location = new System.Drawing.Point(LABEL_X, SYNONYM_Y);
            this.synonymKeyLabel.Size = new System.Drawing.Size(100, LABEL_HEIGHT);
            this.scrollablePanel.Controls.Add(synonymKeyLabel);

            //// 
            // Synonyms tree view
            // 

            this.synonymKeyTreeView.Location = new System.Drawing.Point(FIELDS_X, SYNONYM_Y);
            this.synonymKeyTreeView.Size = new System.Drawing.Size(FIELDS_WIDTH, COMP_Y);
            this.synonymKeyTreeView.Dock = System.Windows.Forms.DockStyle.None;
            this.synonymKeyTreeView.Nodes.Add(addSynonymNode);
            this.synonymKeyTreeView.TreeIndent = 0;
            this.synonymKeyTreeView.NodeMouseDoubleClick += new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(SynonymKeyTreeView_NodeMouseDoubleClick);
            this.scrollablePanel.Controls.Add(synonymKeyTreeView);


            // 
            // user control last
            // 
            this.scrollablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.scrollablePanel);

            this.EndInit();
            this.ResumeLayout(true);
        }
    }
}
