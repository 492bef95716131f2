/*
 * A small dialog that gathers a kit's attributes. The constructor builds the designer controls,
 * then fills the method type and assay type lists with fixed enum names. Clicking the save link
 * builds a KitAttribute from the name text, the two selected items and the editable checkbox, then
 * closes the form. Callers read the result through getKitAttribute once the form has closed.
 */
using EnvironmentVariables;
using ReportManager.GUIElements.Export;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ReportManager.GUIElements.ReportView
{
    public partial class KitForm : Form
    {
        /// <summary>
        /// Stays null until the save link is clicked, because saveLink_Click is the only place that
        /// sets it.
        /// </summary>
        private KitAttribute kitAttribute;

        public KitForm(Icon myIcon)
        {
            this.Icon = myIcon;
            // InitializeComponent must run before initGUI, since it creates the drop-down lists
            // and the link that initGUI fills and wires.
            InitializeComponent();

            initGUI();
        }

        private void initGUI()
        {
            //Type Name
            this.methodTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.MethodType.AUTO.ToString() });
            this.methodTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.MethodType.Quant.ToString() });
            this.methodTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.MethodType.ID.ToString() });
            // Index 0 preselects AUTO, the first item added, so a selection exists even if the
            // user never opens the list.
            this.methodTypeDropDownList.SelectedIndex = 0;

            this.assayCollectionTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.AssayTypes.Metabolite.ToString() });
            this.assayCollectionTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.AssayTypes.protein_id.ToString() });
            this.assayCollectionTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.AssayTypes.protein_quant.ToString() });
            this.assayCollectionTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.AssayTypes.AUTO.ToString() });
            this.assayCollectionTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.AssayTypes.CellPharmR.ToString() });
            this.assayCollectionTypeDropDownList.Items.Add(new Telerik.WinControls.UI.RadListDataItem() { Text = ProteomicsTools.Data.AssayTypes.PhosphoProtein.ToString() });
            // Index 0 here preselects Metabolite, not AUTO, because AUTO is the fourth item added
            // to this list.
            this.assayCollectionTypeDropDownList.SelectedIndex = 0;
            // Save button handler
            this.saveLink.Click += new System.EventHandler(this.saveLink_Click);
        }

        private void saveLink_Click(object sender, System.EventArgs e)
        {
            // The two list values are passed as the string forms of the selected items, and the
            // version is always SoftwareVersionType.Unknown.
            this.kitAttribute = new KitAttribute(this.displayNameTextBox.Text, methodTypeDropDownList.SelectedItem.ToString(), assayCollectionTypeDropDownList.SelectedItem.ToString(),
                this.editableCheckBox.Checked, SoftwareVersionType.Unknown);
            this.Close();
        }

        public KitAttribute getKitAttribute()
        {
            // Returns null when the form was closed without clicking save.
            return this.kitAttribute;
        }
    }
}
