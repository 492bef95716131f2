/*
 * Fills one list control with either the managed FASTA files or the valid analysis settings
 * profiles, depending on the mode given to the constructor; any mode other than 1 shows the
 * profiles. Each item keeps the loaded object as its value, so the getters only cast the selected
 * items back. The caller should use the getter that matches the mode it passed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GuiTemplates;
using PropertiesManagerNS;
using ProteomicsTools.TransferObjects;
using SearchEngineProcessLayer.Settings;
using Telerik.WinControls.UI;
using Util = SearchEngineEnvironmentUtil.Util;

namespace SearchEngine_GUI
{
    /// <summary>
    /// The experiment setup's choice of what spans a run's search space: in mode 1 the protein
    /// databases, any of the managed FASTA files (as the Protein Databases page imports them); in
    /// mode 2 one of the saved analysis settings profiles. OK needs a selection.
    /// </summary>
    public class SpanSearchSpaceForm : TELVOTROSmartSizeForm
    {
        private readonly RadListControl list = new RadListControl();
        private readonly LinkLabelTemplate okLink = new LinkLabelTemplate("OK");
        private readonly LinkLabelTemplate cancelLink = new LinkLabelTemplate("Cancel");

        public SpanSearchSpaceForm(int mode)
            : base(mode == 1 ? "Fasta Files" : "Analysis Settings")
        {
            Text = mode == 1 ? "Fasta Files" : "Analysis Settings";
            ShowInTaskbar = false;
            BackColor = TemplateColors.BACKCOLOR;
            ClientSize = new Size(420, 300);
            Padding = new Padding(5);

            list.Dock = DockStyle.Fill;
            if (mode == 1)
            {
                // Several FASTA files can be selected at once; in the other mode the control keeps
                // its default selection mode.
                list.SelectionMode = SelectionMode.MultiExtended;
                // Only files with the managed FASTA extension directly in the managed folder are
                // listed, sorted by path, which within one folder is file-name order.
                foreach (string path in Directory.GetFiles(Util.getManagedFastaPath(), "*" + ManagedFASTAFile.FASTAFILEEXTENSION).OrderBy(x => x))
                {
                    ManagedFASTAFile fasta = new ManagedFASTAFile(path, true);
                    // The text shows the name, the original file name and the entry count, and the
                    // object itself is the item's value that getFastaFiles returns.
                    list.Items.Add(new RadListDataItem(fasta.Name + " (" + fasta.OriginalFileName + ", " + fasta.NrOfEntries + " entries)", fasta));
                }
            }
            else
            {
                SearchEngineAnalysisSettings current = SearchEngineAnalysisSettings.getInstance();
                // Only profiles that getValidSchemaList accepts from the current settings' schema
                // folder appear, sorted by schema name.
                foreach (AbstractPropertiesProfile profile in AbstractPropertiesProfile.getValidSchemaList(current.getSchemasDir(), typeof(SearchEngineAnalysisSettings))
                    .OrderBy(x => x.getSchemaName()))
                {
                    list.Items.Add(new RadListDataItem(profile.getSchemaName(), profile));
                }
            }

            BorderlessPanel buttonPanel = new BorderlessPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 22;
            cancelLink.AutoSize = true;
            cancelLink.Dock = DockStyle.Left;
            okLink.AutoSize = true;
            okLink.Dock = DockStyle.Right;
            okLink.Click += okLink_Click;
            cancelLink.Click += cancelLink_Click;
            buttonPanel.Controls.Add(cancelLink);
            buttonPanel.Controls.Add(okLink);

            // The list is added before the button panel because in WinForms the control added last
            // docks first: the panel takes the bottom strip and the list fills the rest.
            Controls.Add(list);
            Controls.Add(buttonPanel);
        }

        private void okLink_Click(object sender, EventArgs e)
        {
            // Without a selection OK does nothing and the dialog stays open, so an OK result
            // always comes with at least one selected item.
            if (list.SelectedItems.Count > 0)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void cancelLink_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The selected protein databases (mode 1), their headers loaded.
        /// </summary>
        public List<ManagedFASTAFile> getFastaFiles()
        {
            return list.SelectedItems.Select(x => (ManagedFASTAFile)x.Value).ToList();
        }

        /// <summary>
        /// The selected analysis settings profile (mode 2).
        /// </summary>
        public SearchEngineAnalysisSettings getAnalysisSettings()
        {
            // FirstOrDefault gives null when nothing is selected.
            return list.SelectedItems.Select(x => (SearchEngineAnalysisSettings)x.Value).FirstOrDefault();
        }
    }
}
