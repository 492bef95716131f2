using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ModificationDesigner
{
    /// <summary>
    /// this class provides an interface to assign external Modifications
    /// to a internal MController representation when different ambiguous
    /// mappings Synonym <-> Internal Modification ID 
    /// have been probed.
    /// </summary>
    public class AssignModificationsForm : GuiTemplates.TELVOTROSmartSizeForm
    {
        private AssignModificationsPanel modAssignmentPanel;

        /// <summary>
        /// Shows only the ambiguous synonyms passed in; the repository supplies the choices offered
        /// for each. With allowWeakDefinition false, the panel is built to demand a full
        /// assignment.
        /// </summary>
        public AssignModificationsForm(Dictionary<string, List<ModificationObject>> synonymMap, 
                                             ModificationObject[] modificationRepository, 
                                             Icon icon,
                                             bool allowWeakDefinition = true) : base("Assign External Modifications Form")
        {
            InitializeComponent();
            // The panel is created after InitializeComponent so that its fill docking is applied
            // on top of the designer layout.
            modAssignmentPanel = new AssignModificationsPanel(synonymMap, modificationRepository, allowWeakDefinition);
            modAssignmentPanel.Dock = DockStyle.Fill;

            this.Text = "Assign Modifications";

            this.Icon = icon;
            this.Controls.Add(modAssignmentPanel);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
        }


        /// <summary>
        /// turns the chosen modification assignments into  Map.
        /// if they have been provided unambiguously by the user.
        /// </summary>
        /// <param name="synonymsToModificationMap"></param>
        /// <returns></returns>
        public bool getAssignedModifications(ref Dictionary<string, ModificationObject> synonymsToModificationMap)
        {
            // Returns true only when every synonym got an unambiguous choice; the map is still
            // filled with what was chosen, so callers can use partial results.
            return modAssignmentPanel.getAssignedModifications(ref synonymsToModificationMap);
        }



        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AssignModificationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 416);
            this.Name = "AssignModificationsForm";
            this.Text = "AssignModificationsForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
