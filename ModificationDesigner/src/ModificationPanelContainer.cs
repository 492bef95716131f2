/*
 * Shows a modification list next to a designer panel. Each constructor first makes sure the shared
 * ModificationManager singleton exists, then hooks the list's SelectionChanged event, so that the
 * chosen modification is stored and handed to the designer panel through rebuild.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using GuiTemplates;
using System.Windows.Forms;

namespace ModificationDesigner
{
    /// <summary>
    /// Composes the set of panels necessary to do operations on modifications. 
    /// </summary>
    public class ModificationPanelContainer:SplitContainerTemplate
    {
        private ModificationObject modification;
        private ModificationDesignerPanel2 modificationDesignerPanel;
        private ModificationListPanel modificationListPanel;

        public ModificationPanelContainer(string modRepositoryFilePath, System.IO.StreamReader maxQuantFileReader) : base (Orientation.Vertical)
        {
            // buildInstance does nothing if an instance already exists, so this path and reader
            // are then ignored, and InstanceCreated handlers fire only for the first build.
            ModificationManager.buildInstance(modRepositoryFilePath, maxQuantFileReader);

            modificationDesignerPanel = new ModificationDesignerPanel2();

            SplitPanelTemplate p = new SplitPanelTemplate();

            p.Padding = new Padding(1, 0, 0, 0);
            p.SplitPanelElement.Border.ForeColor = TemplateColors.BORDER_DARK;

            p.Controls.Add(modificationDesignerPanel);
          
            modificationListPanel = new ModificationListPanel(modificationDesignerPanel);
            modificationListPanel.SelectionChanged += modificationListPanel_SelectionChanged;
           
            
            this.SplitPanels.Add(modificationListPanel);
            SplitPanels.Add(p);
        
        }

        /// <summary>
        /// The manager built here has no database path, so flush fails quietly and edits stay in
        /// memory only.
        /// </summary>
        public ModificationPanelContainer(System.IO.StreamReader modReader) : base(Orientation.Vertical)
        {
            ModificationManager.buildInstance(modReader);


            modificationDesignerPanel = new ModificationDesignerPanel2();
          
            modificationListPanel = new ModificationListPanel(modificationDesignerPanel);
            modificationListPanel.SelectionChanged += modificationListPanel_SelectionChanged;


            this.SplitPanels.Add(modificationListPanel);
            SplitPanelTemplate p = new SplitPanelTemplate();

            p.Controls.Add(modificationDesignerPanel);
            SplitPanels.Add(p);
        }

        private void modificationListPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is kept in a field because rebuild reads it from there.
            this.modification = e.modification;
            rebuild();
        }

        public bool loosingFocus()
        {
            return modificationListPanel.losingFocus();
        }

        private void rebuild()
        {
            modificationDesignerPanel.setModification(this.modification);
        }
        
    }


}
