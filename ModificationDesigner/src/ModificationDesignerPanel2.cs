/*
 * Shows one modification in editable controls and writes the edits back. setModification fills the
 * controls from a ModificationObject and keeps that object in currMod, holding settingModification
 * true so that handlers testing it skip the programmatic changes. User edits go through event
 * handlers that set modificationInfoChanged and raise Changed via control_Changed. Sites form a
 * fixed checkable tree whose nodes each carry a SiteInfo, and the selected site's neutral losses
 * and diagnostic peaks appear in two trees that are rebuilt on selection and edited through
 * CompositionEditorForm dialogs. saveModification copies the panel's state into a given object and
 * persists it, while buildModification creates a new object from the same state; the token
 * handlers write straight into currMod, so it must be set first.
 */
using static ModificationDesigner.CompositionEditorPanel;
using GuiTemplates;
using GuiTemplates.Utils;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Data;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace ModificationDesigner
{
    /// <summary>
    /// <see cref="UserControl"/> that lets users create/edit modifications.
    /// The control is a complete encapsulation of all the functionalities once this control is expanded to fill the space of the containing panel an.
    /// Intended for easy re-deployment regardless of the literature used
    /// </summary>
    public class ModificationDesignerPanel2 : BorderlessPanel
    {
        /// <summary>
        /// Backing delegate list for the Changed event. The add and remove accessors swap it
        /// atomically, and control_Changed invokes it; it is null while nobody is subscribed.
        /// </summary>
        ModificationDesignerPanelChangedEventHandler h;
        /// <summary>
        /// Set to true by each handler that reports a user edit, and reset to false only at the end
        /// of setModification. saveModification and buildModification leave it unchanged.
        /// </summary>
        public bool modificationInfoChanged;
        /// <summary>
        /// The modification that the token handlers, the composition editor and the source grid act
        /// on. It is null until setModification or buildModification assigns it, and those handlers
        /// dereference it without a check.
        /// </summary>
        private ModificationObject currMod;
        /// <summary>
        /// Guard flag that is true while controls are filled from code. Handlers that test it
        /// return early, so programmatic changes do not count as user edits.
        /// </summary>
        private bool settingModification;

        /// <summary>
        /// Container released by Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Telerik.WinControls.UI.RadLabel compositionLabel;
        private Telerik.WinControls.UI.RadTextBox compositionTextBox;
        private Telerik.WinControls.UI.RadLabel positionLabel;
        private Telerik.WinControls.UI.RadDropDownList positionDropDownList;
        private Telerik.WinControls.UI.RadLabel siteLabel;
        private Telerik.WinControls.UI.RadTreeView siteTreeView;
        private Telerik.WinControls.UI.RadLabel synonymsLabel;
        private Telerik.WinControls.UI.RadLabel categoryLabel;
        private Telerik.WinControls.UI.RadLabel neutralLossesLabel;
        private Telerik.WinControls.UI.RadTreeView neutralLossesTreeView;
        private Telerik.WinControls.UI.RadLabel diagnosticPeaksLabel;
        private Telerik.WinControls.UI.RadTreeView diagnosticPeaksTreeView;
        private GuiTemplates.AutoCompleteBoxTemplate synonymsAutoCompleteBox;
        private Telerik.WinControls.UI.RadLabel userNameLabel;
        private GuiTemplates.AutoCompleteBoxTemplate categoryAutoCompleteBox;
        private GuiTemplates.AutoCompleteBoxTemplate userNameAutoBoxComplete;
        private Telerik.WinControls.UI.RadScrollablePanel scrollablePanel;
        private Telerik.WinControls.UI.RadPanel radPanel1;
        private GuiTemplates.GridViewTemplate sourceTable;
        private Telerik.WinControls.UI.RadLabel mappedToLabel;
        private Telerik.WinControls.UI.RadTextBox nameTextBox;
        private Telerik.WinControls.UI.RadLabel nameLabel;

        /// <summary>
        /// Raised through control_Changed with this panel as the sender whenever a user edit is
        /// detected.
        /// </summary>
        public event ModificationDesignerPanelChangedEventHandler Changed
        {
            add
            {
                // Adds a handler without a lock. Delegates are immutable, so Combine builds a new
                // list. CompareExchange stores it only if h still holds the list that was read. If
                // another thread changed h in the meantime, the loop reads again and retries.
                ModificationDesignerPanelChangedEventHandler handler = h, handler2;
                do
                {
                    handler2 = handler;
                    ModificationDesignerPanelChangedEventHandler value2 = (ModificationDesignerPanelChangedEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref h, value2, handler2);
                } while (handler != handler2);
            }
            remove
            {
                // Removes a handler with the same compare-and-retry loop as add, so concurrent add
                // and remove calls cannot overwrite each other's result.
                ModificationDesignerPanelChangedEventHandler handler = h, handler2;
                do
                {
                    handler2 = handler;
                    ModificationDesignerPanelChangedEventHandler value2 = (ModificationDesignerPanelChangedEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref h, value2, handler2);
                } while (handler != handler2);
            }
        }


        /// <summary>
        /// A single node instance that is reused: each rebuild clears the tree and adds this same
        /// node again. Handlers compare the selected node to this reference to tell the "Add" entry
        /// apart from real peaks.
        /// </summary>
        RadTreeNode addDPNode = new RadTreeNode("Add Diagnostic Peak");
        /// <summary>
        /// The neutral loss counterpart of addDPNode, reused across rebuilds and identified by
        /// reference in the double-click and Delete handlers.
        /// </summary>
        RadTreeNode addNLNode = new RadTreeNode("Add Neutral Loss");
        List<ModificationObject> modList = new List<ModificationObject>();

        /// <summary>
        /// One tooltip helper shared by all the labels that initializeGUI attaches texts to.
        /// </summary>
        TooltipTemplate tooltip = new TooltipTemplate();


        public ModificationDesignerPanel2()

        {
            // The full list of modifications is loaded once, when the panel is constructed.
            modList = ModificationManager.getInstance().getAllModifications().ToList();
            // Must run before initializeGUI, because initializeGUI subscribes to and fills the
            // controls created here.
            InitializeComponent();
            initializeGUI();
        }

        /// <summary>
        /// Initializes the UI by creating children controls and adding event handlers
        /// </summary>
        void initializeGUI()
        {
            // The panel fills its parent container.
            Dock = DockStyle.Fill;
            // Check boxes matter beyond display: only checked site nodes are copied into a
            // modification by saveModification and buildModification.
            siteTreeView.CheckBoxes = true;


            // There is a fixed list of one-letter site nodes plus "_". Each node starts with an
            // empty SiteInfo, so a freshly built node never has a null one.
            siteTreeView.Nodes.Add(new SiteTreeNode("A", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("C", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("D", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("E", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("F", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("G", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("H", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("I", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("K", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("L", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("M", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("N", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("P", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("Q", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("R", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("S", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("T", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("V", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("W", new SiteInfo()));
            siteTreeView.Nodes.Add(new SiteTreeNode("Y", new SiteInfo()));
            // The node order is fixed, so Nodes[0] is always "A". setModification selects that
            // node when the modification has no site listed here.
            siteTreeView.Nodes.Add(new SiteTreeNode("_", new SiteInfo()));

            // Changing the selected site reloads both the neutral loss and the diagnostic peak
            // lists.
            siteTreeView.SelectedNodeChanged += SiteTreeView_SelectedNodeChanged;
            // A check change updates the enabled state of the two "Add" nodes and reports a
            // change.
            siteTreeView.NodeCheckedChanged += SiteTreeView_NodeCheckedChanged;

            sourceTable.noBorders();
            sourceTable.autoFillColumns();

            // The repositories are filled before the token and collection handlers are attached
            // below, so the initial fill cannot reach handlers that dereference currMod while it
            // is still null.
            initializeRepositories();
            ((RadListElement)categoryAutoCompleteBox.ListElement).VisualItemFormatting += ListElement_VisualItemFormatting;
            categoryAutoCompleteBox.TokenValidating += CategoryAutoCompleteBox_TokenValidating;
            ((RadListElement)userNameAutoBoxComplete.ListElement).VisualItemFormatting += ListElement_VisualItemFormatting1;
            userNameAutoBoxComplete.TokenValidating += UserNameAutoBoxComplete_TokenValidating;
            synonymsAutoCompleteBox.TokenValidating += SynonymsAutoCompleteBox_TokenValidating;

            ((RadAutoCompleteBoxElement)synonymsAutoCompleteBox.TextBoxElement).Items.CollectionChanged += SynonymItems_CollectionChanged;

            ((RadAutoCompleteBoxElement)categoryAutoCompleteBox.TextBoxElement).Items.CollectionChanged += CategoryItems_CollectionChanged;
            ((RadAutoCompleteBoxElement)userNameAutoBoxComplete.TextBoxElement).Items.CollectionChanged += Items_CollectionChanged;

            // Double-click adds or edits a diagnostic peak through the composition editor, and the
            // Delete key removes the selected one.
            diagnosticPeaksTreeView.NodeMouseDoubleClick += diagnosticPeaks_NodeMouseDoubleClick;
            diagnosticPeaksTreeView.KeyDown += diagnosticPeaks_KeyDown;


            positionDropDownList.SelectedIndexChanged += PositionDropDownList_SelectedIndexChanged;


            neutralLossesTreeView.NodeMouseDoubleClick += neutralLosses_NodeMouseDoubleClick;
            neutralLossesTreeView.KeyDown += neutralLosses_KeyDown;
            compositionTextBox.TextChanged += CompositionTextBox_TextChanged;
            // Clicking the composition box opens the composition editor. Its OK result is written
            // back into this text box.
            compositionTextBox.Click += EditComposition;

            // Two formatting hooks: the view hook removes cell borders, and the cell hook sets
            // each data cell's tooltip to its text.
            sourceTable.ViewCellFormatting += SourceTable_ViewCellFormatting;
            sourceTable.CellFormatting += sourceTable_CellFormatting;
            // These settings override the designer's read-only grid, so that the Description cells
            // can actually be edited.
            sourceTable.AllowEditRow = true;
            sourceTable.ReadOnly = false;

            // Each label gets an explanatory tooltip; the text boxes themselves have none.
            tooltip.attachTo(categoryLabel, "Specify one or more categories for a given modification. Certain categories have special meanings:\nCommon: Commonly used modifications are shown separately in Synonym Assignment form \nLabel: All modifications within this category will be shown by default in Label Editor \nIsobaric Labels: Same as Label");
            tooltip.attachTo(synonymsLabel, "Synonyms are used to automatically map to the modifications encoded in your spectral library.\nSpectronaut automatically generates synonyms based on the title, mass, and unimod id (if available) for a new modification");
            tooltip.attachTo(compositionLabel, "Chemical composition of a modification");
            tooltip.attachTo(positionLabel, "Determines the specificity of the modification in terms of the sequence position");
            tooltip.attachTo(siteLabel, "Specifies the amino acid residue this modification applies to");
            tooltip.attachTo(mappedToLabel, "Specifies the search engine this modification is currently mapped to.\nA modification can be mapped to one or more search engines.\nFor MaxQuant and ProteinPilot, it is necessary to have a mapping for speclib generation.");
            tooltip.attachTo(userNameLabel, "If you create or edit a modification, you can sign it by adding your username.");


        }

        private void SourceTable_CellValidating(object sender, CellValidatingEventArgs e)
        {

        }

        /// <summary>
        /// A cell edit in the source grid persists currMod immediately through ModificationManager
        /// instead of waiting for saveModification.
        /// </summary>
        private void SourceTable_CellValueChanged(object sender, Telerik.WinControls.UI.GridViewCellEventArgs e)
        {
            // The flag is raised during the save so that handlers which test settingModification
            // ignore any notifications the save itself triggers.
            settingModification = true;
            ModificationManager.getInstance().saveModification(currMod, true);
            settingModification = false;   
        }

        /// <summary>
        /// Public, so it can refill the suggestion lists later. It always ends by setting
        /// settingModification to false, so a call made while setModification is running would
        /// clear the flag before that fill finishes.
        /// </summary>
        public void initializeRepositories()
        {
            // Filling the drop-down can raise SelectedIndexChanged. The flag keeps that from
            // marking the modification as changed.
            settingModification = true;
            GuiUtil.populateDropDownMenu(ModificationPositionType.Anywhere, ref positionDropDownList);
            GuiUtil.populateAutoCompleteBox(ModificationManager.getInstance().getAllCategories(true), ref categoryAutoCompleteBox);
            GuiUtil.populateAutoCompleteBox(ModificationManager.getInstance().getAllSynonyms(), ref synonymsAutoCompleteBox);
            GuiUtil.populateAutoCompleteBox(ModificationManager.getInstance().getAllUserNames(), ref userNameAutoBoxComplete);

            settingModification = false;
        }


        /// <summary>
        /// The new text is not copied into currMod here. The composition reaches a modification
        /// only when saveModification or buildModification reads the text box.
        /// </summary>
        private void CompositionTextBox_TextChanged(object sender, EventArgs e)
        {
            // Text set programmatically by setModification arrives here while the flag is set, and
            // is not counted as a user edit.
            if (settingModification) return;
            modificationInfoChanged = true;
            control_Changed(this, null);
        }


        /// <summary>
        /// As with the composition, only the change is reported here. The chosen position is read
        /// from SelectedItem.Value at save or build time.
        /// </summary>
        private void PositionDropDownList_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
        {
            if (settingModification) return;
            modificationInfoChanged = true;
            control_Changed(this, null);
        }

        /// <summary>
        /// Fires whenever cell value is being formatted.
        /// cell is formatted to get rid of bordering
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SourceTable_ViewCellFormatting(object sender, CellFormattingEventArgs e)
        {

            // Padding is kept and borders are removed, so the grid blends into the borderless
            // panel.
            e.CellElement.Padding = new Padding(2, 2, 2, 2);
            e.CellElement.BorderWidth = 0;
            e.CellElement.DrawBorder = false;

        }



        /// <summary>
        /// Handles the user-name box. Only the Remove action is acted on, and each removed token's
        /// text is passed to currMod.removeUserName; additions go through
        /// UserNameAutoBoxComplete_TokenValidating instead.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (RadTokenizedTextItem item in e.NewItems)
                {
                    currMod.removeUserName(item.Text);
                }
            }
        }

        /// <summary>
        /// Category counterpart of Items_CollectionChanged: each removed token's text is passed to
        /// currMod.removeCategory.
        /// </summary>
        private void CategoryItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {

                foreach (RadTokenizedTextItem item in e.NewItems)
                {
                    currMod.removeCategory(item.Text);
                }
            }
        }

        /// <summary>
        /// Synonym counterpart: each removed token's text is passed to currMod.removeSynonym.
        /// </summary>
        private void SynonymItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (RadTokenizedTextItem item in e.NewItems)
                {
                    currMod.removeSynonym(item.Text);
                }
            }

        }

        private void SiteTreeView_NodeCheckedChanged(object sender, TreeNodeCheckedEventArgs e)
        {
            if (settingModification) return;
            // Turning a site on makes sure it has a SiteInfo, so that adding a loss or peak has
            // somewhere to store it. The "Add" nodes belong to the lists of the selected site, as
            // in AddNeutralLosses, and are disabled when no checked site is selected.
            SiteTreeNode node = (SiteTreeNode)e.Node;
            // Turning a site off keeps its SiteInfo with all its losses and peaks. The site is
            // still left out on save, because only checked nodes are copied.
            if (node.CheckState != ToggleState.Off && node.MySiteInfo == null)
            {
                node.MySiteInfo = new SiteInfo();
            }
            // The decision uses the selected node, not the node whose box changed. For example,
            // checking "S" while an unchecked "A" is selected leaves both "Add" nodes disabled.
            if (siteTreeView.SelectedNode == null || siteTreeView.SelectedNode.CheckState == ToggleState.Off)
            {
                addNLNode.Enabled = false;
                addDPNode.Enabled = false;
            }
            else
            {
                addNLNode.Enabled = true;
                addDPNode.Enabled = true;
            }
            // Every check change, on or off, counts as an edit.
            modificationInfoChanged = true;
            control_Changed(this, null);
        }

        /// <summary>
        /// Handling token-validation for <see cref="RadAutoCompleteBox"> synonymsRepository </see> by adding the token directly the current modification synonyms
        /// </summary>
        /// <param name="e"></param> 
        private void SynonymsAutoCompleteBox_TokenValidating(object sender, TokenValidatingEventArgs e)
        {
            // The token is matched against repository items by their display Text, but the
            // modification stores the item's Value. The text shown and the key stored can
            // therefore differ.
            synonymsAutoCompleteBox.existsInRepository(e.Text, true);

            // Every repository item whose display text equals the token adds its Value to currMod.
            // If no item matches, nothing is added; if two items share the text, both values are
            // added.
            foreach (RadListDataItem item in synonymsAutoCompleteBox.AutoCompleteItems)
            {
                if (item.Text.Equals(e.Text))
                {
                    currMod.addSynonym(item.Value.ToString());
                }
            }
        }

        private void UserNameAutoBoxComplete_TokenValidating(object sender, TokenValidatingEventArgs e)
        {
            // Same matching as for synonyms: the token text selects repository items, and their
            // Values become the user names stored on currMod.
            userNameAutoBoxComplete.existsInRepository(e.Text, true);

            foreach (RadListDataItem item in userNameAutoBoxComplete.AutoCompleteItems)
            {
                if (item.Text.Equals(e.Text))
                {

                    currMod.addUserName(item.Value.ToString());
                }
            }
        }

        private void CategoryAutoCompleteBox_TokenValidating(object sender, TokenValidatingEventArgs e)
        {
            // Category tokens are resolved the same way. Several items sharing one text each
            // contribute their Value, which mirrors the text-based deduplication in setCategories.
            categoryAutoCompleteBox.existsInRepository(e.Text, true);
            foreach (RadListDataItem item in categoryAutoCompleteBox.AutoCompleteItems)
            {
                if (item.Text.Equals(e.Text))
                {
                    currMod.addCategory(item.Value.ToString());
                }
            }
        }
        /// <summary>
        /// Sets the users assigned to the current modification
        /// </summary>
        /// <param name="userNames"></param>
        private void setUserNames(HashSet<string> userNames)

        {
            // The box is rebuilt from scratch. Each matching item is appended as "text;", and the
            // semicolon is what splits the text into separate tokens.
            userNameAutoBoxComplete.Clear();
            foreach (RadListDataItem item in userNameAutoBoxComplete.AutoCompleteItems)
            {

                // Membership is tested on the item's Value, but the token shows item.ToString(). A
                // user name whose value has no repository item is therefore not shown at all, and
                // an empty set leaves the box empty.
                if (userNames.Contains(item.Value.ToString()))
                {
                    userNameAutoBoxComplete.Text += item.ToString() + ";";
                }
            }
        }
        /// <summary>
        /// Sets the synonyms assigned to the current modification
        /// </summary>
        /// <param name="modSynonymsHashSet"></param> 
        private void setSynonyms(HashSet<string> modSynonymsHashSet)
        {

            // Rebuilt the same way as the user names, by testing each repository item's Value.
            // Unlike setCategories, two items with the same text would both appear as tokens.
            synonymsAutoCompleteBox.Clear();

            foreach (RadListDataItem item in synonymsAutoCompleteBox.AutoCompleteItems)
            {

                if (modSynonymsHashSet.Contains(item.Value.ToString()))
                {
                    synonymsAutoCompleteBox.Text += item.ToString() + ";";
                }
            }
        }
        /// <summary>
        /// Sets the categories assigned to the current modificaiton
        /// </summary>
        /// <param name="modCategoryHashSet"></param>
        private void setCategories(HashSet<string> modCategoryHashSet)
        {

            categoryAutoCompleteBox.Clear();
            // Several repository items can share the same display text. Deduplicating by text
            // keeps a category from appearing as two identical tokens.
            HashSet<string> alreadySeenCategories = new HashSet<string>();
            foreach (RadListDataItem item in categoryAutoCompleteBox.AutoCompleteItems)
            {

                // For example, items "Label" with value L1 and "Label" with value L2 both in the
                // set produce a single "Label;" token. On save that token maps back to both L1 and
                // L2.
                if (modCategoryHashSet.Contains(item.Value.ToString()) && !alreadySeenCategories.Contains(item.ToString()))
                {
                    categoryAutoCompleteBox.Text += item.ToString() + ";";
                    alreadySeenCategories.Add(item.ToString());
                }
            }

        }
        /// <summary>
        /// Sets the sources assigned to the current modification
        /// </summary>
        /// <param name="sources"></param>
        private void setModificationSources(Dictionary<ModificationSource, ModificationSourceInfo> sources)
        {
            // The grid is unbound first, so an empty dictionary leaves it with no rows.
            sourceTable.DataSource = null;
            foreach (KeyValuePair<ModificationSource, ModificationSourceInfo> entry in sources)
            {
                RadTreeNode newNode = new RadTreeNode(entry.Key.ToString());
                newNode.Value = entry.Value;

                // The grid is bound to a list of the ModificationSourceInfo values; the dictionary
                // keys are not part of the binding.
                sourceTable.DataSource = sources.Values.ToList();

                // Only the Description column stays editable. This works together with
                // AllowEditRow and ReadOnly being set in initializeGUI, which open the grid for
                // editing at all.
                foreach (var col in sourceTable.Columns)
                    col.ReadOnly = col.Name != nameof(ModificationSourceInfo.Description);

                sourceTable.Refresh();

            }
        }

        private void sourceTable_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            // Only data rows get the tooltip; header and other row types keep their default.
            if (e.Row is GridViewDataRowInfo)
            {
                // The tooltip repeats the cell text, so values cut off by a narrow column can
                // still be read in full.
                e.CellElement.ToolTipText = e.CellElement.Text;
            }
        }

        private void ListElement_VisualItemFormatting1(object sender, VisualItemFormattingEventArgs args)
        {
        }

        private void ListElement_VisualItemFormatting(object sender, VisualItemFormattingEventArgs args)
        {
            RadListDataItem dataItem = args.VisualItem.Data;
            // The list shows both text and key. For example, Text "Common" with Value "C1" is
            // shown as "Common <C1>".
            args.VisualItem.Text = $"{dataItem.Text} <{dataItem.Value}>";
        }
        /// <summary>
        /// Also fires while setModification selects a site, so both lists are rebuilt then, and
        /// again at the end of setModification.
        /// </summary>
        private void SiteTreeView_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            AddDiagnosticPeaks();
            AddNeutralLosses();
        }

        /// <summary>
        /// A null modification is ignored, and the panel keeps showing whatever it showed before.
        /// currMod is assigned first so that handlers firing during the fill already see the new
        /// object. settingModification stays true until the end so that programmatic edits are not
        /// reported as user changes. modificationInfoChanged is reset last, after every control has
        /// been filled.
        /// </summary>
        internal void setModification(ModificationObject modification)
        {
            if (modification != null)
            {
                currMod = modification;
                settingModification = true;
                nameTextBox.Text = modification.Title;
                compositionTextBox.Text = modification.TotalChemicalFormulaString;
                setCategories(modification.Categories);
                setModificationSources(modification.getSources());
                setSynonyms(modification.Synonyms);
                setUserNames(modification.getUserNames());
                setModificationSources(modification.getSources());
                //Check dem correct positions
                foreach (RadListDataItem item in positionDropDownList.Items)
                {
                    // Items are matched by comparing their Value and the PositionType as strings.
                    // If no item matches, the drop-down keeps its previous selection.
                    if(item.Value.ToString() == modification.PositionType.ToString())
                    {
                        item.Selected = true; break;
                    }
                }

                //Switch them bloody sites
                bool firstselected = false;
                // The sites are cloned, so checking boxes or editing losses and peaks changes only
                // the nodes' SiteInfo objects. The modification changes only when saveModification
                // copies the checked sites back into it.
                Dictionary<string, SiteInfo> sites = modification.getCloneOfSites();
                // BeginUpdate and EndUpdate batch the check and selection changes into one redraw
                // of the tree.
                siteTreeView.BeginUpdate();
                for (int i = 0; i < siteTreeView.Nodes.Count; i++)
                {
                    SiteTreeNode curnode = (SiteTreeNode)siteTreeView.Nodes[i];
                    // Sites are looked up by node text, so only keys equal to one of the fixed
                    // labels appear. Any other key is lost at save, since saveModification clears
                    // the sites and re-adds only checked nodes.
                    if (sites.TryGetValue(siteTreeView.Nodes[i].Text, out SiteInfo siteinfo))
                    {
                        curnode.Checked = true;
                        curnode.MySiteInfo = siteinfo;

                        // The first checked site in tree order becomes selected. For example,
                        // sites {S, T, Y} select "S".
                        if (!firstselected)
                        {
                            siteTreeView.Nodes[i].Selected = true;
                            firstselected = true;
                        }
                    }
                    else
                    {
                        curnode.CheckState = ToggleState.Off;
                        // Unlisted sites get a fresh empty SiteInfo, so losses and peaks entered
                        // for a previously shown modification do not carry over.
                        curnode.MySiteInfo = new SiteInfo();
                    }
                }
                siteTreeView.EndUpdate();
                // When no site is checked, the first node is still selected. The neutral loss and
                // diagnostic peak lists always need a selected site to read from.
                if (!firstselected)
                {
                    siteTreeView.Nodes[0].Selected = true;
                }


                // These run after the site selection is settled, so both lists show the losses and
                // peaks of the selected site.
                AddNeutralLosses();
                AddDiagnosticPeaks();
                this.modificationInfoChanged = false;
                settingModification = false;
            }
        }

        public void AddNeutralLosses()
        {
            // Both lists are rebuilt completely for the selected site. The "Add" node is always
            // the last entry. It is enabled only when the selected site is checked.
            neutralLossesTreeView.Nodes.Clear();

            // Entries are listed only when the selected site's state is exactly On. With no
            // selection or an unchecked site, the list holds only the disabled "Add" node.
            if (siteTreeView.SelectedNode != null && siteTreeView.SelectedNode.CheckState == ToggleState.On)
            {
                SiteInfo siteInfo = ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo;

                if (siteInfo != null)
                {
                    List<ModificationNeutralLossType> neutralLosses = siteInfo.getNeutralLoss();

                    for (int i = 0; i < neutralLosses.Count; i++)
                    {
                        // Null entries in the site's list are skipped and get no node.
                        if (neutralLosses[i] != null)
                        {
                            // Masses are shown with two decimals. For example, 79.96633 is shown
                            // as "79.97".
                            NeutralLossNode tn = new NeutralLossNode(string.Format("{0:0.00}", neutralLosses[i].DeltaMass.Value), neutralLosses[i]);

                            neutralLossesTreeView.Nodes.Add(tn);
                        }
                    }
                }

                // The "Add" node is appended after the entries, so inserting at Count - 1 later
                // keeps it in last place.
                neutralLossesTreeView.Nodes.Add(addNLNode);
                addNLNode.Enabled = true;
            }
            else
            {
                // The "Add" node is still shown, but disabled, so the list is never completely
                // empty.
                neutralLossesTreeView.Nodes.Add(addNLNode);
                addNLNode.Enabled = false;
            }

        }


        /// <summary>
        /// Performs the same rebuild as AddNeutralLosses, using the diagnostic peaks of the
        /// selected site and the addDPNode entry.
        /// </summary>
        public void AddDiagnosticPeaks()
        {
            diagnosticPeaksTreeView.Nodes.Clear();

            if (siteTreeView.SelectedNode != null && siteTreeView.SelectedNode.CheckState == ToggleState.On)
            {
                SiteInfo siteInfo = ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo;

                if (siteInfo != null)
                {
                    List<ModificationDiagnosticPeakType> diagnosticPeaks = siteInfo.getDiagnosticPeak();

                    for (int i = 0; i < diagnosticPeaks.Count; i++)
                    {
                        if (diagnosticPeaks[i] != null)
                        {
                            // Labels use the same two-decimal format, for example 138.0549 becomes
                            // "138.05".
                            DiagnosticPeakNode tn = new DiagnosticPeakNode(string.Format("{0:0.00}", diagnosticPeaks[i].DeltaMass), diagnosticPeaks[i]);

                            diagnosticPeaksTreeView.Nodes.Add(tn);
                        }
                    }
                }

                diagnosticPeaksTreeView.Nodes.Add(addDPNode);
                addDPNode.Enabled = true;
            }
            else
            {
                diagnosticPeaksTreeView.Nodes.Add(addDPNode);
                addDPNode.Enabled = false;
            }

        }

        /// <summary>
        /// Raises Changed with this panel as sender. Every caller shown passes null event args.
        /// </summary>
        private void control_Changed(object sender, EventArgs e)
        {
            // With no subscriber the call does nothing. The sender argument is ignored, and
            // handlers always receive this panel.
            if (h != null)
                h(this, e);
        }

        private void EditComposition(object sender, EventArgs e)
        {
            // The editor opens with the current formula. On OK the result goes into the text box,
            // whose TextChanged handler marks the modification as changed.
            CompositionEditorForm cef = new CompositionEditorForm(currMod.TotalChemicalFormula, false);

            // The dialog takes the icon of the form that hosts this panel.
            cef.Icon = this.FindForm().Icon;
            if (cef.ShowDialog() == DialogResult.OK)
            {
                // Setting the text triggers CompositionTextBox_TextChanged, which reports the
                // edit. currMod's stored formula does not change until a save.
                compositionTextBox.Text = cef.composition;
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // explicitly.
            cef.Dispose();
        }

        private void neutralLosses_NodeMouseDoubleClick(object sender, EventArgs e)
        {
            CompositionEditorForm cef;
            // The selected node decides the mode. A NeutralLossNode opens for editing with its
            // formula; the "Add" node or no loss node opens an empty editor that creates a new
            // loss.
            if (neutralLossesTreeView.SelectedNode is NeutralLossNode)
            {
                NeutralLossNode node = (NeutralLossNode)neutralLossesTreeView.SelectedNode;
                // Double-clicking an existing loss opens the editor with that loss's formula.
                // Double-clicking anywhere else opens an empty editor.
                cef = new CompositionEditorForm(node.NeutralLossType.TotalChemicalFormula, true);
            }
            else
            {
                cef = new CompositionEditorForm(null, true);
            }

            cef.Icon = this.FindForm().Icon;
            if (cef.ShowDialog() == DialogResult.OK)
            {
                // The selected site may have no SiteInfo yet. One is created and attached so the
                // new loss has a home.
                SiteInfo siteInfo = ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo;

                if (siteInfo == null)
                {
                    siteInfo = new SiteInfo();
                    ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo = siteInfo;
                }

                // A new loss object is built from the dialog's name and composition. Its DeltaMass
                // provides the node label in both branches.
                ModificationNeutralLossType newNeutralLoss =
                    new ModificationNeutralLossType(cef.compositionName, cef.composition);

                // Double-clicking the "Add" node creates a new entry. It is inserted just before
                // the "Add" node so that node stays last.
                if (neutralLossesTreeView.SelectedNode == addNLNode)
                {
                    NeutralLossNode tn = new NeutralLossNode(string.Format("{0:0.00}", newNeutralLoss.DeltaMass), newNeutralLoss);
                    neutralLossesTreeView.Nodes.Insert(neutralLossesTreeView.Nodes.Count - 1, tn);

                    siteInfo.addNeutralLoss(newNeutralLoss);
                }
                else
                {
                    // In this branch the selected node is the loss that was opened. Its label and
                    // stored loss are replaced in the tree without rebuilding it.
                    NeutralLossNode tn = (NeutralLossNode)neutralLossesTreeView.SelectedNode;
                    ModificationNeutralLossType oldNeutralLoss = tn.NeutralLossType;
                    tn.Text = string.Format("{0:0.00}", newNeutralLoss.DeltaMass);
                    tn.NeutralLossType = newNeutralLoss;

                    // Editing replaces the loss: the old one is removed and the new one added. The
                    // loss is not changed in place.
                    siteInfo.removeNeutralLoss(oldNeutralLoss);
                    siteInfo.addNeutralLoss(newNeutralLoss);
                }
                // Only an OK result reports a change; a cancelled dialog changes nothing.
                modificationInfoChanged = true;
                control_Changed(this, null);
            }
            cef.Dispose();
        }

        /// <summary>
        /// Delete is ignored for the "Add" node, but a change is still reported, as the existing
        /// comment notes.
        /// </summary>
        private void neutralLosses_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (neutralLossesTreeView.SelectedNode != null && neutralLossesTreeView.SelectedNode != addNLNode)
                {
                    NeutralLossNode tn = (NeutralLossNode)neutralLossesTreeView.SelectedNode;
                    ModificationNeutralLossType oldNeutralLoss = tn.NeutralLossType;

                    // The tree node is removed first, and then the same loss is removed from the
                    // selected site's SiteInfo.
                    neutralLossesTreeView.SelectedNode.Remove();

                    // The loss is removed from the selected site's SiteInfo. This is the site the
                    // list was built from, because the list is rebuilt whenever the selection
                    // changes.
                    SiteInfo siteInfo = ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo;

                    if (siteInfo != null)
                    {
                        siteInfo.removeNeutralLoss(oldNeutralLoss);
                    }

                }
                // Delete reports a change even when the "Add" node or nothing was selected.
                modificationInfoChanged = true;
                control_Changed(this, null);

            }
        }




        private void diagnosticPeaks_NodeMouseDoubleClick(object sender, EventArgs e)
        {
            CompositionEditorForm cef;
            // A DiagnosticPeakNode opens the editor with its formula; anything else opens an empty
            // editor that creates a new peak.
            if (diagnosticPeaksTreeView.SelectedNode is DiagnosticPeakNode)
            {
                DiagnosticPeakNode node = (DiagnosticPeakNode)diagnosticPeaksTreeView.SelectedNode;
                // Diagnostic peaks follow the same open, add or replace pattern as neutral losses.
                cef = new CompositionEditorForm(node.DiagnosticPeak.TotalChemicalFormula, true);
            }
            else
            {
                cef = new CompositionEditorForm(null, true);
            }

            cef.Icon = this.FindForm().Icon;
            if (cef.ShowDialog() == DialogResult.OK)
            {
                // As for losses, a SiteInfo is created and attached if the selected site has none.
                SiteInfo siteInfo = ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo;



                if (siteInfo == null)
                {
                    siteInfo = new SiteInfo();
                    ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo = siteInfo;
                }

                ModificationDiagnosticPeakType newDiagnosticPeak =
                    new ModificationDiagnosticPeakType(cef.compositionName, cef.composition);

                if (diagnosticPeaksTreeView.SelectedNode == addDPNode)
                {
                    DiagnosticPeakNode tn = new DiagnosticPeakNode(string.Format("{0:0.00}", newDiagnosticPeak.DeltaMass), newDiagnosticPeak);
                    // Inserting at Count - 1 keeps the "Add Diagnostic Peak" node last.
                    diagnosticPeaksTreeView.Nodes.Insert(diagnosticPeaksTreeView.Nodes.Count - 1, tn);

                    // The new peak is stored in the selected site's SiteInfo, so it is saved only
                    // if that site is checked.
                    siteInfo.addDiagnosticPeak(newDiagnosticPeak);
                }
                else
                {
                    // Editing replaces both the node's label and its stored peak object in place.
                    DiagnosticPeakNode tn = (DiagnosticPeakNode)diagnosticPeaksTreeView.SelectedNode;
                    ModificationDiagnosticPeakType oldDiagnosticPeak = tn.DiagnosticPeak;
                    tn.Text = string.Format("{0:0.00}", newDiagnosticPeak.DeltaMass);
                    tn.DiagnosticPeak = newDiagnosticPeak;

                    // The peak is replaced by removing the old one and adding the new one.
                    siteInfo.removeDiagnosticPeak(oldDiagnosticPeak);
                    siteInfo.addDiagnosticPeak(newDiagnosticPeak);
                }
                control_Changed(this, null);
                modificationInfoChanged = true;
            }
            cef.Dispose();
        }

        /// <summary>
        /// Mirrors neutralLosses_KeyDown. Pressing Delete on the "Add" node removes nothing but
        /// still reports a change.
        /// </summary>
        private void diagnosticPeaks_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (diagnosticPeaksTreeView.SelectedNode != null && diagnosticPeaksTreeView.SelectedNode != addDPNode)
                {
                    DiagnosticPeakNode tn = (DiagnosticPeakNode)diagnosticPeaksTreeView.SelectedNode;
                    ModificationDiagnosticPeakType oldDiagnosticPeak = tn.DiagnosticPeak;

                    diagnosticPeaksTreeView.SelectedNode.Remove();

                    SiteInfo siteInfo = ((SiteTreeNode)siteTreeView.SelectedNode).MySiteInfo;

                    if (siteInfo != null)
                    {
                        siteInfo.removeDiagnosticPeak(oldDiagnosticPeak);
                    }

                }
                control_Changed(this, null);
                modificationInfoChanged = true;
            }
        }


        /// <summary>
        /// Writes the panel's state into the object passed in, which need not be currMod, in this
        /// order: sites, categories, synonyms, position, formula, mass, and finally persistence
        /// through ModificationManager.
        /// </summary>
        internal void saveModification(ModificationObject mod)
        {

            //Handling sites
            mod.getSites().Clear();
            for (int j = 0; j < siteTreeView.Nodes.Count; j++)
            {
                SiteTreeNode sn = (SiteTreeNode)siteTreeView.Nodes[j];
                if (sn.Checked)
                {
                    mod.addSiteInfo(sn.Text, sn.MySiteInfo);
                }
            }
            //handling categories
            mod.removeAllCategories();
            var items = (categoryAutoCompleteBox.Items);
            foreach (RadTokenizedTextItem item in items)
            {
                foreach (RadListDataItem dataItem in categoryAutoCompleteBox.AutoCompleteItems)
                {
                    if (dataItem.Text.Equals(item.Text))
                    {
                        mod.addCategory(dataItem.Value.ToString());
                    }
                }
            }
            //handling synonyms

            var synonyms = ((RadAutoCompleteBox)synonymsAutoCompleteBox).Items;
            // Synonyms are stored as the token text itself, unlike categories, which are mapped to
            // item Values.
            foreach (RadTokenizedTextItem item in synonyms)
            {
                mod.addSynonym(item.Text);
            }

            //Handling postion type
            string txt = compositionTextBox.Text;
            // The drop-down must have a selection, and its item Values must be
            // ModificationPositionType values for this cast to succeed.
            ModificationPositionType posType = (ModificationPositionType)positionDropDownList.SelectedItem.Value;


            // The composition text is parsed into a formula. Its monoisotopic mass is narrowed
            // from double to float before it is stored.
            ChemicalFormula comp = new ChemicalFormula(txt);
            mod.TotalChemicalFormula = comp;
            mod.PositionType = posType;
            // The raw text is stored alongside the parsed formula, so the string setModification
            // shows next time is exactly what the user typed.
            mod.TotalChemicalFormulaString = compositionTextBox.Text;
            mod.mass = (float)comp.getMonoisotopicMass();
            // The edited modification is persisted through the shared ModificationManager.
            ModificationManager.getInstance().saveModification(mod, true);

        }

        /// <summary>
        /// Builds a new modification from the panel's current contents, always with
        /// ModificationType.Enrichment. The new object also becomes currMod, so later edits apply
        /// to it.
        /// </summary>
        internal ModificationObject buildModification(string name)
        {
            // The title comes from the parameter. The read-only name text box is not read here.
            string title = name;
            string chemicalFormula = compositionTextBox.Text;
            ModificationPositionType posType = (ModificationPositionType)positionDropDownList.SelectedItem.Value;

            // The mass is derived from the composition text, the same way as in saveModification.
            ChemicalFormula cf = new ChemicalFormula(chemicalFormula);

            float mass = (float)cf.getMonoisotopicMass();
            // Position and mass come from the controls and the parsed composition, just as in
            // saveModification.
            ModificationObject newModification = new ModificationObject(title, chemicalFormula, posType, ModificationType.Enrichment, mass, true);
            //Handling sites
            for (int j = 0; j < siteTreeView.Nodes.Count; j++)
            {
                SiteTreeNode sn = (SiteTreeNode)siteTreeView.Nodes[j];
                if (sn.Checked)
                {
                    // Only checked sites are included, each with its node's SiteInfo.
                    newModification.addSiteInfo(sn.Text, sn.MySiteInfo);
                }
            }
            //handling categories
            newModification.removeAllCategories();
            var items = (categoryAutoCompleteBox.Items);
            // Categories are resolved from tokens to repository Values, as in saveModification.
            foreach (RadTokenizedTextItem item in items)
            {
                foreach (RadListDataItem dataItem in categoryAutoCompleteBox.AutoCompleteItems)
                {
                    if (dataItem.Text.Equals(item.Text))
                    {
                        newModification.addCategory(dataItem.Value.ToString());
                    }
                }
            }
            //handling synonyms

            var synonyms = synonymsAutoCompleteBox.Items;
            foreach (RadTokenizedTextItem item in synonyms)
            {
                // Synonyms again use the raw token text.
                newModification.addSynonym(item.Text);
            }

            // Unlike saveModification, nothing is persisted here; the caller receives the object
            // and decides what to do with it.
            currMod = newModification;
            return newModification;
        }

        /// <summary>
        /// Releases the designer container when disposing managed resources, then defers to the
        /// base panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout. Every control is wrapped in a BeginInit/EndInit pair and
        /// layout is suspended until all properties are set, so none of them applies a
        /// half-configured state. The grid is created read-only here; initializeGUI later opens it
        /// for editing.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.WinControls.UI.TableViewDefinition tableViewDefinition1 = new Telerik.WinControls.UI.TableViewDefinition();
            this.compositionLabel = new Telerik.WinControls.UI.RadLabel();
            this.compositionTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.positionLabel = new Telerik.WinControls.UI.RadLabel();
            this.positionDropDownList = new Telerik.WinControls.UI.RadDropDownList();
            this.siteLabel = new Telerik.WinControls.UI.RadLabel();
            this.siteTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.synonymsLabel = new Telerik.WinControls.UI.RadLabel();
            this.categoryLabel = new Telerik.WinControls.UI.RadLabel();
            this.neutralLossesLabel = new Telerik.WinControls.UI.RadLabel();
            this.neutralLossesTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.diagnosticPeaksLabel = new Telerik.WinControls.UI.RadLabel();
            this.diagnosticPeaksTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.synonymsAutoCompleteBox = new GuiTemplates.AutoCompleteBoxTemplate();
            this.userNameLabel = new Telerik.WinControls.UI.RadLabel();
            this.categoryAutoCompleteBox = new GuiTemplates.AutoCompleteBoxTemplate();
            this.userNameAutoBoxComplete = new GuiTemplates.AutoCompleteBoxTemplate();
            this.scrollablePanel = new Telerik.WinControls.UI.RadScrollablePanel();
            this.nameTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.nameLabel = new Telerik.WinControls.UI.RadLabel();
            this.radPanel1 = new Telerik.WinControls.UI.RadPanel();
            this.sourceTable = new GuiTemplates.GridViewTemplate();
            this.mappedToLabel = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.compositionLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compositionTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.positionLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.positionDropDownList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.synonymsLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.neutralLossesLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.neutralLossesTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagnosticPeaksLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagnosticPeaksTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.synonymsAutoCompleteBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryAutoCompleteBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameAutoBoxComplete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scrollablePanel)).BeginInit();
            this.scrollablePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).BeginInit();
            this.radPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceTable.MasterTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mappedToLabel)).BeginInit();
            this.SuspendLayout();
            // 
            // compositionLabel
            // 
            this.compositionLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.compositionLabel.Location = new System.Drawing.Point(21, 146);
            this.compositionLabel.Name = "compositionLabel";
            this.compositionLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 146, 100, 18);
            this.compositionLabel.Size = new System.Drawing.Size(70, 18);
            this.compositionLabel.TabIndex = 1;
            this.compositionLabel.Text = "Composition";
            // 
            // compositionTextBox
            // 
            this.compositionTextBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.compositionTextBox.Location = new System.Drawing.Point(108, 145);
            this.compositionTextBox.Name = "compositionTextBox";
            this.compositionTextBox.RootElement.ControlBounds = new System.Drawing.Rectangle(108, 145, 100, 20);
            this.compositionTextBox.RootElement.StretchVertically = true;
            this.compositionTextBox.Size = new System.Drawing.Size(687, 20);
            this.compositionTextBox.TabIndex = 2;
            // 
            // positionLabel
            // 
            this.positionLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.positionLabel.Location = new System.Drawing.Point(21, 185);
            this.positionLabel.Name = "positionLabel";
            this.positionLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 185, 100, 18);
            this.positionLabel.Size = new System.Drawing.Size(46, 18);
            this.positionLabel.TabIndex = 2;
            this.positionLabel.Text = "Position";
            // 
            // positionDropDownList
            // 
            this.positionDropDownList.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.positionDropDownList.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.positionDropDownList.Location = new System.Drawing.Point(108, 185);
            this.positionDropDownList.Name = "positionDropDownList";
            this.positionDropDownList.RootElement.ControlBounds = new System.Drawing.Rectangle(108, 185, 125, 20);
            this.positionDropDownList.RootElement.StretchVertically = true;
            this.positionDropDownList.Size = new System.Drawing.Size(686, 20);
            this.positionDropDownList.TabIndex = 3;
            // 
            // siteLabel
            // 
            this.siteLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.siteLabel.Location = new System.Drawing.Point(21, 222);
            this.siteLabel.Name = "siteLabel";
            this.siteLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 222, 100, 18);
            this.siteLabel.Size = new System.Drawing.Size(25, 18);
            this.siteLabel.TabIndex = 6;
            this.siteLabel.Text = "Site";
            // 
            // siteTreeView
            // 
            this.siteTreeView.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.siteTreeView.Location = new System.Drawing.Point(108, 222);
            this.siteTreeView.Name = "siteTreeView";
            this.siteTreeView.RootElement.ControlBounds = new System.Drawing.Rectangle(108, 222, 150, 250);
            this.siteTreeView.Size = new System.Drawing.Size(221, 431);
            this.siteTreeView.SpacingBetweenNodes = -1;
            this.siteTreeView.TabIndex = 7;
            this.siteTreeView.Text = "radTreeView1";
            this.siteTreeView.TreeIndent = 0;
            // 
            // synonymsLabel
            // 
            this.synonymsLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.synonymsLabel.Location = new System.Drawing.Point(21, 101);
            this.synonymsLabel.Name = "synonymsLabel";
            this.synonymsLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 101, 100, 18);
            this.synonymsLabel.Size = new System.Drawing.Size(57, 18);
            this.synonymsLabel.TabIndex = 8;
            this.synonymsLabel.Text = "Synonyms";
            // 
            // categoryLabel
            // 
            this.categoryLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.categoryLabel.Location = new System.Drawing.Point(21, 57);
            this.categoryLabel.Name = "categoryLabel";
            this.categoryLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 57, 100, 18);
            this.categoryLabel.Size = new System.Drawing.Size(78, 18);
            this.categoryLabel.TabIndex = 13;
            this.categoryLabel.Text = "Category label";
            // 
            // neutralLossesLabel
            // 
            this.neutralLossesLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.neutralLossesLabel.Location = new System.Drawing.Point(335, 222);
            this.neutralLossesLabel.Name = "neutralLossesLabel";
            this.neutralLossesLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(335, 222, 100, 18);
            this.neutralLossesLabel.Size = new System.Drawing.Size(79, 18);
            this.neutralLossesLabel.TabIndex = 7;
            this.neutralLossesLabel.Text = "Neutral Losses";
            // 
            // neutralLossesTreeView
            // 
            this.neutralLossesTreeView.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.neutralLossesTreeView.Location = new System.Drawing.Point(432, 222);
            this.neutralLossesTreeView.Name = "neutralLossesTreeView";
            this.neutralLossesTreeView.RootElement.ControlBounds = new System.Drawing.Rectangle(432, 222, 150, 250);
            this.neutralLossesTreeView.Size = new System.Drawing.Size(362, 208);
            this.neutralLossesTreeView.SpacingBetweenNodes = -1;
            this.neutralLossesTreeView.TabIndex = 8;
            this.neutralLossesTreeView.Text = "radTreeView5";
            this.neutralLossesTreeView.TreeIndent = 0;
            // 
            // diagnosticPeaksLabel
            // 
            this.diagnosticPeaksLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.diagnosticPeaksLabel.Location = new System.Drawing.Point(335, 445);
            this.diagnosticPeaksLabel.Name = "diagnosticPeaksLabel";
            this.diagnosticPeaksLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(335, 445, 100, 18);
            this.diagnosticPeaksLabel.Size = new System.Drawing.Size(91, 18);
            this.diagnosticPeaksLabel.TabIndex = 8;
            this.diagnosticPeaksLabel.Text = "Diagnostic Peaks";
            // 
            // diagnosticPeaksTreeView
            // 
            this.diagnosticPeaksTreeView.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.diagnosticPeaksTreeView.Location = new System.Drawing.Point(432, 445);
            this.diagnosticPeaksTreeView.Name = "diagnosticPeaksTreeView";
            this.diagnosticPeaksTreeView.RootElement.ControlBounds = new System.Drawing.Rectangle(432, 445, 150, 250);
            this.diagnosticPeaksTreeView.Size = new System.Drawing.Size(363, 208);
            this.diagnosticPeaksTreeView.SpacingBetweenNodes = -1;
            this.diagnosticPeaksTreeView.TabIndex = 9;
            this.diagnosticPeaksTreeView.Text = "radTreeView7";
            this.diagnosticPeaksTreeView.TreeIndent = 0;
            // 
            // synonymsAutoCompleteBox
            // 
            this.synonymsAutoCompleteBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.synonymsAutoCompleteBox.Location = new System.Drawing.Point(109, 101);
            this.synonymsAutoCompleteBox.Name = "synonymsAutoCompleteBox";
            this.synonymsAutoCompleteBox.RootElement.ControlBounds = new System.Drawing.Rectangle(109, 101, 164, 26);
            this.synonymsAutoCompleteBox.Size = new System.Drawing.Size(686, 26);
            this.synonymsAutoCompleteBox.TabIndex = 17;
            // 
            // userNameLabel
            // 
            this.userNameLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.userNameLabel.Location = new System.Drawing.Point(21, 801);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 801, 100, 18);
            this.userNameLabel.Size = new System.Drawing.Size(62, 18);
            this.userNameLabel.TabIndex = 19;
            this.userNameLabel.Text = "User Name";
            // 
            // categoryAutoCompleteBox
            // 
            this.categoryAutoCompleteBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.categoryAutoCompleteBox.Location = new System.Drawing.Point(109, 57);
            this.categoryAutoCompleteBox.Name = "categoryAutoCompleteBox";
            this.categoryAutoCompleteBox.RootElement.ControlBounds = new System.Drawing.Rectangle(109, 57, 164, 26);
            this.categoryAutoCompleteBox.Size = new System.Drawing.Size(686, 26);
            this.categoryAutoCompleteBox.TabIndex = 18;
            // 
            // userNameAutoBoxComplete
            // 
            this.userNameAutoBoxComplete.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.userNameAutoBoxComplete.Location = new System.Drawing.Point(108, 799);
            this.userNameAutoBoxComplete.Name = "userNameAutoBoxComplete";
            this.userNameAutoBoxComplete.RootElement.ControlBounds = new System.Drawing.Rectangle(108, 799, 164, 26);
            this.userNameAutoBoxComplete.Size = new System.Drawing.Size(687, 26);
            this.userNameAutoBoxComplete.TabIndex = 20;
            // 
            // scrollablePanel
            // 
            this.scrollablePanel.AutoScroll = true;
            this.scrollablePanel.PanelElement.Border.Width = 0F;
            this.scrollablePanel.BackColor = System.Drawing.Color.White;
            this.scrollablePanel.Controls.Add(this.nameTextBox);
            this.scrollablePanel.Controls.Add(this.nameLabel);
            this.scrollablePanel.Controls.Add(this.radPanel1);
            this.scrollablePanel.Controls.Add(this.mappedToLabel);
            this.scrollablePanel.Controls.Add(this.userNameAutoBoxComplete);
            this.scrollablePanel.Controls.Add(this.categoryAutoCompleteBox);
            this.scrollablePanel.Controls.Add(this.userNameLabel);
            this.scrollablePanel.Controls.Add(this.synonymsAutoCompleteBox);
            this.scrollablePanel.Controls.Add(this.diagnosticPeaksTreeView);
            this.scrollablePanel.Controls.Add(this.diagnosticPeaksLabel);
            this.scrollablePanel.Controls.Add(this.neutralLossesTreeView);
            this.scrollablePanel.Controls.Add(this.neutralLossesLabel);
            this.scrollablePanel.Controls.Add(this.categoryLabel);
            this.scrollablePanel.Controls.Add(this.synonymsLabel);
            this.scrollablePanel.Controls.Add(this.siteTreeView);
            this.scrollablePanel.Controls.Add(this.siteLabel);
            this.scrollablePanel.Controls.Add(this.positionDropDownList);
            this.scrollablePanel.Controls.Add(this.positionLabel);
            this.scrollablePanel.Controls.Add(this.compositionTextBox);
            this.scrollablePanel.Controls.Add(this.compositionLabel);
            this.scrollablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scrollablePanel.Location = new System.Drawing.Point(0, 0);
            this.scrollablePanel.Name = "scrollablePanel";
            this.scrollablePanel.RootElement.ControlBounds = new System.Drawing.Rectangle(0, 0, 200, 100);
            this.scrollablePanel.Size = new System.Drawing.Size(934, 846);
            this.scrollablePanel.TabIndex = 0;
            // 
            // nameTextBox
            // 
            this.nameTextBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.nameTextBox.Location = new System.Drawing.Point(109, 17);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            this.nameTextBox.RootElement.ControlBounds = new System.Drawing.Rectangle(109, 17, 100, 20);
            this.nameTextBox.RootElement.StretchVertically = true;
            this.nameTextBox.Size = new System.Drawing.Size(687, 20);
            this.nameTextBox.TabIndex = 3;
            // 
            // nameLabel
            // 
            this.nameLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.nameLabel.Location = new System.Drawing.Point(21, 17);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 17, 100, 18);
            this.nameLabel.Size = new System.Drawing.Size(36, 18);
            this.nameLabel.TabIndex = 26;
            this.nameLabel.Text = "Name";
            // 
            // radPanel1
            // 
            this.radPanel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.radPanel1.Controls.Add(this.sourceTable);
            this.radPanel1.Location = new System.Drawing.Point(108, 671);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.RootElement.ControlBounds = new System.Drawing.Rectangle(108, 671, 200, 100);
            this.radPanel1.Size = new System.Drawing.Size(687, 112);
            this.radPanel1.TabIndex = 25;
            this.radPanel1.Text = "radPanel1";
            // 
            // sourceTable
            // 
            this.sourceTable.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.sourceTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourceTable.Location = new System.Drawing.Point(0, 0);
            // 
            // 
            // 
            this.sourceTable.MasterTemplate.AllowAddNewRow = false;
            this.sourceTable.MasterTemplate.AllowColumnHeaderContextMenu = false;
            this.sourceTable.MasterTemplate.AllowColumnReorder = false;
            this.sourceTable.MasterTemplate.AllowDeleteRow = false;
            this.sourceTable.MasterTemplate.AllowEditRow = false;
            this.sourceTable.MasterTemplate.EnableGrouping = false;
            this.sourceTable.MasterTemplate.EnableSorting = false;
            this.sourceTable.MasterTemplate.SelectionMode = Telerik.WinControls.UI.GridViewSelectionMode.FullRowSelect;
            this.sourceTable.MasterTemplate.ViewDefinition = tableViewDefinition1;
            this.sourceTable.Name = "sourceTable";
            this.sourceTable.ReadOnly = true;
            this.sourceTable.RootElement.ControlBounds = new System.Drawing.Rectangle(0, 0, 240, 150);
            this.sourceTable.Size = new System.Drawing.Size(687, 112);
            this.sourceTable.TabIndex = 0;
            this.sourceTable.Text = "gridViewTemplate1";
            // 
            // mappedToLabel
            // 
            this.mappedToLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.mappedToLabel.Location = new System.Drawing.Point(21, 683);
            this.mappedToLabel.Name = "mappedToLabel";
            this.mappedToLabel.RootElement.ControlBounds = new System.Drawing.Rectangle(21, 683, 100, 18);
            this.mappedToLabel.Size = new System.Drawing.Size(62, 18);
            this.mappedToLabel.TabIndex = 24;
            this.mappedToLabel.Text = "Mapped to";
            // 
            // ModificationDesignerPanel2
            // 
            this.Controls.Add(this.scrollablePanel);
            this.Name = "ModificationDesignerPanel2";
            this.Size = new System.Drawing.Size(934, 846);
            ((System.ComponentModel.ISupportInitialize)(this.compositionLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compositionTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.positionLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.positionDropDownList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.synonymsLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.neutralLossesLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.neutralLossesTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagnosticPeaksLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagnosticPeaksTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.synonymsAutoCompleteBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryAutoCompleteBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameAutoBoxComplete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scrollablePanel)).EndInit();
            this.scrollablePanel.ResumeLayout(false);
            this.scrollablePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).EndInit();
            this.radPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sourceTable.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mappedToLabel)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
