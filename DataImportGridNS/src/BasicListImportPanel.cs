using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvironmentVariables;
using GuiTemplates;

namespace DataImportGridNS
{
    /// <summary>
    /// Imports a delimited list file: "Load List..." picks the file, the columns of its header
    /// are matched to the keywords of the synonym handler (KeyIndices), and the subclass checks
    /// and loads the file.
    /// </summary>
    public abstract class BasicListImportPanel : Panel
    {
        private readonly LinkLabelTemplate loadLink = new LinkLabelTemplate("Load List...");

        protected BasicListImportPanel()
        {
            Dock = DockStyle.Fill;
            KeyIndices = new Dictionary<string, int>();
            Separator = '\t';
            loadLink.Location = new Point(10, 10);
            loadLink.Click += loadLink_Click;
            Controls.Add(loadLink);
        }

        public SynonymeHandler SynonymeHandler { get; set; }

        /// <summary>
        /// The column of each keyword found in the header of the loaded file.
        /// </summary>
        protected Dictionary<string, int> KeyIndices { get; private set; }

        /// <summary>
        /// The separator of the loaded file: tab, else ';', else ','.
        /// </summary>
        protected char Separator { get; private set; }

        protected abstract bool CheckBeforeLoading(string file);

        protected abstract void DoLoad(string file);

        private void loadLink_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dialog = SmartFileDialog.getOpenFileDialog(GetType().Name);
            dialog.Filter = "Text Files (*.tsv;*.txt;*.csv;*.xls)|*.tsv;*.txt;*.csv;*.xls|All Files (*.*)|*.*";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string header = File.ReadLines(dialog.FileName).FirstOrDefault() ?? "";
                Separator = header.Contains("\t") ? '\t' : header.Contains(";") ? ';' : ',';
                KeyIndices.Clear();
                string[] columns = header.ContextSplit(Separator);
                for (int i = 0; i < columns.Length; i++)
                {
                    string key = SynonymeHandler.parse(columns[i]);
                    if (key != null && !KeyIndices.ContainsKey(key))
                    {
                        KeyIndices[key] = i;
                    }
                }
                if (CheckBeforeLoading(dialog.FileName))
                {
                    DoLoad(dialog.FileName);
                }
            }
            dialog.Dispose();
        }
    }
}
