using DataImportGridNS;
using EnvironmentVariables;
using GuiTemplates;
using ProteomicsTools.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TransitionMeasurement = ProteomicsTools.Data.TransitionMeasurement;

namespace QualityControl.GUI
{
    public class AddQcPanelForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

       private AddQcPanelPanel importPanel;

       public AddQcPanelForm(string qcPanelStore)
       {
           InitializeComponent();
           //Use any form icon type to set the form icon
           System.Drawing.Icon icon = null;
           for (int i = 0; i < Application.OpenForms.Count && icon == null; i++)
           {
               if (Icon != Application.OpenForms[i].Icon)
                   icon = Application.OpenForms[i].Icon;
           }
           if (icon != null)
               Icon = icon;

           importPanel = new AddQcPanelPanel(this, qcPanelStore);
           Controls.Add(importPanel);
           ShowInTaskbar = false;
           StartPosition = FormStartPosition.CenterParent;
       }

        internal class QcKitSynonymeHandler : SynonymeHandler
        {

            public QcKitSynonymeHandler() : base()
            {
                init();
            }

            private void init()
            {

                List<string> keys = new List<string>();
                List<string[]> syns = new List<string[]>();

                keys.Add("PrecursorCharge");
                syns.Add(new string[] {
                    TransitionMeasurement.EnumMTFKeys.PrecursorCharge.ToString(),
                    "PG.Charge", 
                    "prec_z", 
                    "TG.Charge", 
                    "prec_charge", 
                    "precursor_charge",
					"precursorCharge"
			  });
                keys.Add("PICMID");
                syns.Add(new string[] {
                    TransitionMeasurement.EnumMTFKeys.ProteinCanonicalMoleculeID.ToString(),
                    "PG.PICMID", 
                    "eg_primary_isotope_canonical_molecule_id", 
                    "EG.PrimaryIsotopeCanonicalMoleculeID",
                    "EG_PrimaryIsotopeCanonicalMoleculeID"
			  });

                synonymes = syns.ToArray();
                keywords = keys.ToArray();
            }
        }

        internal class AddQcPanelPanel : BasicListImportPanel
        {
            private Form parent;
            private string repository;

            public AddQcPanelPanel(Form parent, string qcRepository)
                : base()
            {
                this.SynonymeHandler = new QcKitSynonymeHandler();
                this.parent = parent;
                this.repository = qcRepository;
            }

            protected override bool CheckBeforeLoading(string file)
            {
                Dictionary<string, int> indices = KeyIndices;
                List<string> requiredKeys = new List<string>();

                //mark required columns
                foreach (string key in this.SynonymeHandler.getDefaultKeywords())
                    if(!indices.ContainsKey(key))
                        requiredKeys.Add(key);

                DialogResult res;
                if (requiredKeys.Count > 0)
                {
                    System.Reflection.FieldInfo fi = typeof(Telerik.WinControls.RadMessageBox).GetField("radMessageBoxForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                    fi.SetValue(null, null);
                    string msg = "<html>The following columns could not be detected, but are highly required!";
                    foreach (string key in requiredKeys)
                        msg += "<br/><b>" + key + "</b>";
                    msg += "<br/><br/>Please select the missing columns or cancel!</html>";
                    res = Telerik.WinControls.RadMessageBox.Show(this, msg, "Missing Columns", MessageBoxButtons.OKCancel, Telerik.WinControls.RadMessageIcon.Exclamation);
                    if (res == DialogResult.OK)
                        return false;
                    else
                       parent.Close();

                    return false;
                }
                else
                    return true;
            }

            protected override void DoLoad(string file)
            {
                Cursor = Cursors.WaitCursor;
                System.IO.StreamReader sr = new System.IO.StreamReader(file);
                HashSet<string> qcPrecursors = new HashSet<string>();

                string line = sr.ReadLine();

                int index_charge = KeyIndices[new QcKitSynonymeHandler().parse(TransitionMeasurement.EnumMTFKeys.PrecursorCharge.ToString())];
                int index_picmid = KeyIndices[new QcKitSynonymeHandler().parse(TransitionMeasurement.EnumMTFKeys.ProteinCanonicalMoleculeID.ToString())];
                while ((line = sr.ReadLine()) != null)
                {
                    string[] tokens = line.ContextSplit(this.Separator);

                    string desc = tokens[index_picmid] + "." + tokens[index_charge];

                    qcPrecursors.Add(desc);
                }
                System.IO.FileInfo fi = new System.IO.FileInfo(file);

                sr.Close();

                System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(@"(\w|-)+");

                QCManager.getInstance().saveQCPanel(qcPrecursors.ToArray(), regEx.Match(fi.Name).Value);

                Cursor = Cursors.Default;
                parent.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// AddQcPanelForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(491, 430);
			this.Name = "AddQcPanelForm";
			this.Text = "Import QC Panel";
			this.ResumeLayout(false);

		}
		       #endregion
    }
}
