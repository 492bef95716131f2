/*
 * Builds a user control holding one split button whose menu offers adding raw files or raw
 * directories, with the file entry as the default action. The split button field is internal, so
 * other code in the assembly can reach it and its menu items; no click handlers are attached in
 * this control.
 */
using SearchEngine_GUI.Properties;
using GuiTemplates;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using SearchEngineEnvironmentUtil;

namespace SearchEngine_GUI
{
    public class LoadAnalysisPanel : UserControl
    {
        internal SplitButtonTemplate spanSearchSpace;
        private RadMenuItem addFileMenuItem = new RadMenuItem("Add Raw Files...");
        private RadMenuItem addFolderMenuItem = new RadMenuItem("Add Raw Directories...");

        public LoadAnalysisPanel()
        {
            spanSearchSpace = new SplitButtonTemplate("", "");
            spanSearchSpace.AutoSize = true;
            spanSearchSpace.Location = new Point(27, 50);
            spanSearchSpace.Size = new Size(91, 13);
            spanSearchSpace.TabIndex = 0;
            spanSearchSpace.TabStop = true;
            spanSearchSpace.Text = "Load RAW data";

            addFileMenuItem.Name = "addFile";
            spanSearchSpace.AddItem(addFileMenuItem);

            addFolderMenuItem.Name = "addFolder";
            spanSearchSpace.AddItem(addFolderMenuItem);

            // The earlier caption is overwritten so the button shows the default item's label.
            spanSearchSpace.DefaultItem = this.addFileMenuItem;
            spanSearchSpace.Text = "Add Raw Files...";

             // The button background matches the panel background set below.
             spanSearchSpace.setBackColor(TemplateColors.BACKCOLOR);
            spanSearchSpace.Refresh();

            this.Controls.Add(spanSearchSpace);
            this.BackColor = TemplateColors.BACKCOLOR;
        }
    }
}
