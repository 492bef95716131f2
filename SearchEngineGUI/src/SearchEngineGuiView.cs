/*
 * Three tabs for the GUI's page view, each hosting one editor panel that fills the page: digestion
 * rules, modifications and protein databases. Each panel is created in its page's constructor from
 * paths given by SearchEngineEnvironmentUtil.Util. SetFocus does nothing on any page, and
 * LoosingFocus passes on the result of the panel's loosingFocus.
 */
using ModificationDesigner;
using Digestion.Enzyme;
using ProteomicsTools.GUIElements;
using Telerik.WinControls.UI;
using System.IO;
using System.Windows.Forms;
using GuiTemplates.BGSGUIDesign;
using SearchEngineProcessLayer.Settings;
using PropertiesManagerNS;
using System;

namespace SearchEngine_GUI
{
    public class DigestRuleModificationPage : RadPageViewPage, IFocusableGuiElement
    {
        private EnzymeDesigner.DigestionRuleSplitContainer enzymeDesignerPage;

        public DigestRuleModificationPage()
        {
            Text = "Digest Rules";

            // Rules come from the program's data directory, the same path the batch starter gives
            // EnzymeManager.
            this.enzymeDesignerPage = new EnzymeDesigner.DigestionRuleSplitContainer(SearchEngineEnvironmentUtil.Util.getDataDirPath());
            this.enzymeDesignerPage.Dock = DockStyle.Fill;
            this.Controls.Add(this.enzymeDesignerPage);
        }
        public void SetFocus()
        {
        }
        /// <summary>
        /// The panel's loosingFocus result is returned unchanged to the caller.
        /// </summary>
        public bool LoosingFocus()
        {
            return this.enzymeDesignerPage.loosingFocus();
        }
    }

    public class ModificationEditorPage : RadPageViewPage, IFocusableGuiElement
    {
        private ModificationPanelContainer modificationPanel;

        public ModificationEditorPage()
        {
            Text = "Modifications";

            // The reader and repository path come from the same Util calls the batch starter uses
            // to build ModificationManager.
            StreamReader modificationReader = SearchEngineEnvironmentUtil.Util.getModificationReader();
            String modificationsRepository = SearchEngineEnvironmentUtil.Util.getModificationsRepositoryPath();

            this.modificationPanel = new ModificationPanelContainer(modificationsRepository, modificationReader);
            this.modificationPanel.Dock = DockStyle.Fill;
            this.Controls.Add(modificationPanel);
        }

        public void SetFocus()
        {
        }
        public bool LoosingFocus()
        {
            return this.modificationPanel.loosingFocus();
        }
    }


    public class ProteinDataBasesPage : RadPageViewPage, IFocusableGuiElement
    {
        private FASTADBManagementPanel fastaManagerPanel;
        public ProteinDataBasesPage()
        {
            Text = "Protein Databases";

            // The panel receives the managed FASTA folder, a temp folder, the FASTA rule database
            // path and the software version.
            this.fastaManagerPanel = new FASTADBManagementPanel(SearchEngineEnvironmentUtil.Util.getManagedFastaPath(), SearchEngineEnvironmentUtil.Util.getTempDir(), SearchEngineEnvironmentUtil.Util.getFastaRuleDBPath(), SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION);
            this.fastaManagerPanel.Dock = DockStyle.Fill;
            this.Controls.Add(fastaManagerPanel);
        }

        public void SetFocus()
        {
        }
        public bool LoosingFocus()
        {
            return this.fastaManagerPanel.loosingFocus();
        }
    }
}
