/*
 * Plots a superrun's total ion chromatogram as a single line of intensity against retention time,
 * with no legend and no axis ranges of its own. processData copies the run's TIC arrays into a
 * two-row float matrix and adds it to chartData as one data set, or throws when the node has no
 * TIC yet.
 */
using System.Windows.Forms;
using Telerik.WinControls.UI;
using GuiTemplates;
using SearchEngine_TransferObjects;
using ChartLib;
using System.Drawing;
using System.Drawing.Drawing2D;
using SearchEngine_GUI.NodeObjects;
namespace SearchEngine_GUI.Plots
{
    public class TICChromatogram : AbstractLineChart
    {
        private RadPanel mainPanel = new RadPanel();

        public TICChromatogram() : base("TIC", "Retention Time", "Intensity")
        {
            mainPanel.Size = new System.Drawing.Size(800, 600);
            mainPanel.Dock = DockStyle.Fill;
        }

        public override string getName()
        {
            return "TIC Chromatogram";
        }

        protected override void processData(RadTreeNode treenode)
        {
            // abort() runs before the data check, so it happens even when the method then throws.
            abort();
            if (treenode is SuperRunNode && ((SuperRunNode)treenode).SuperRun.TIC_RT_MS1 != null)
            {
                SuperRun superRun = ((SuperRunNode)treenode).SuperRun;
                // Row 0 holds retention times and row 1 holds intensities, filled column by
                // column; the width comes from TIC_Intensities, so three intensities give a 2×3
                // matrix.
                float[,] myData = new float[2, superRun.TIC_Intensities.Length];
                for (int i = 0; i < superRun.TIC_Intensities.Length; i++)
                {
                    myData[0, i] = (float)superRun.TIC_RT_MS1[i];
                    myData[1, i] = superRun.TIC_Intensities[i];
                }
                DataSet newDataSet = new DataSet(myData, "TIC", true, true, null, DashStyle.Solid, null);
                chartData.Add(newDataSet);
            }
            else
            {
                // This covers both a node that is not a SuperRunNode and a superrun whose
                // TIC_RT_MS1 is still null.
                throw new BGSPlottingException("TIC data only available at the end of the run analysis.");
            }
        }
        /// <summary>
        /// Both axis overrides are empty, so this chart sets no range of its own.
        /// </summary>
        protected override void setXAxisRange(RadTreeNode treenode)
        {
        }
        protected override void setYAxisRange(RadTreeNode treenode)
        {
        }
        protected override bool showLegend()
        {
            return false;
        }
    }
}
