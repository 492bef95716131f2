/*
 * Shows a dialog for editing a QC panel's peptides and GUI layout stored in a kit file. The
 * constructor opens the file through KitFileManager and parses its peptide code into QcKitPeptide
 * objects. It loads those into the editor's tree and then applies the stored builder XML to select
 * items, so the tree must be filled before the selection is made. Clicking OK writes both
 * definitions back into the kit file's metadata, saves, and closes with DialogResult.OK; closing
 * any other way saves nothing.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using System.Windows.Forms;
using System.Drawing;
using Telerik.WinControls;
using GuiTemplates;
using KitFilePackageManagement;
using QualityControl.QcPanels;
using QualityControl.QCReaderNS;

namespace QualityControl.GUI
{
    public class GuiCompilerEditorForm : Form
    {
        GuiCompilerEditor editorPanel;
        BorderlessPanel buttonPanel = new BorderlessPanel();
        LinkLabelTemplate okbutton = new LinkLabelTemplate("OK");
        KitFileManager manager;
        public GuiCompilerEditorForm(string qcPanelPath, AQCGuiCompiler qcCompiler)
        {
            InitLayout();
            editorPanel = new GuiCompilerEditor(qcCompiler);
            editorPanel.BackColor = Color.White;
            Text = "Edit QC-Panel";
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 25;
            buttonPanel.Padding = new Padding(10, 3, 20, 3);
            okbutton.Dock = DockStyle.Right;
            okbutton.Click += okbutton_Click;
            buttonPanel.Controls.Add(okbutton);

            // The manager is kept in a field because okbutton_Click writes through this same
            // instance.
            manager = new KitFileManager(qcPanelPath);
            string peptideCode = manager.getQcPeptideCode();
            List<QcKitPeptide> peptides = QCReaderNS.QcPeptideParser.getQcPeptides(peptideCode);
            string xmlCode = manager.getQCBuilderXMLCode();
           
            
            editorPanel.QcPeptides = peptides;
            editorPanel.updatePeptideTree();
            editorPanel.selectItemsFromXML(xmlCode);
            
            editorPanel.Dock = DockStyle.Fill;
            Controls.Add(editorPanel);
            Controls.Add(buttonPanel);
            Size = new Size(600, 500);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        void okbutton_Click(object sender, EventArgs e)
        {
            string peptideCode = editorPanel.getXMLPeptideDefinition();
            string xmlCode = editorPanel.getXMLGuiDefinition();

            var metaData = manager.getMetaData();
            metaData[KitFileManager.QCPEPTIDES] = peptideCode;
            metaData[KitFileManager.QC_GUIXML_CODE] = xmlCode;
            // update receives the metadata from getMetaData with the two edited keys replaced, and
            // it must run before save so those keys are part of what is saved.
            manager.update(null, metaData, false, null, null);
            manager.save();
      
            DialogResult = DialogResult.OK;
            Close();
        }

       
    }
}
