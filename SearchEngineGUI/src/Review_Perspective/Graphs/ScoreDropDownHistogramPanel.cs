/*
 * Shows a score histogram for one search of a Run, with a dropdown that picks the search.
 * UpdateGUI refills the dropdown with one entry per search when a different run arrives, then
 * selects an index; the resulting selection change builds the histogram. Building loads the
 * parent's PSMs into memory, takes the scores of PSMs from the chosen search, draws them and then
 * clears the PSMs from memory again. The last drawn index is remembered, so switching runs keeps
 * the same search selected when that run has it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using System.Windows.Forms;
using System.Drawing;
using ChartLib;
using ChartLib.Elements;
using Telerik.WinControls.UI.Data;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.Caching;

namespace SearchEngine_GUI.Review_Perspective.Graphs
{
    public class ScoreDropDownHistogramPanel : RadPanel
    {
        private RadPanel dropdownPanel = new RadPanel();
        private HistogramPanel histogram = new HistogramPanel(false, false);
        private RadDropDownList dropdown = new RadDropDownList();

        private int nrOfSearches;
        private Run selectedRun;

        private string xLabel = "Score";
        private string yLabel = "Occurrence";

        /// <summary>
        /// -1 means no histogram has been drawn yet; UpdateGUI then falls back to index 0.
        /// </summary>
        private int lastSelectedIndex = -1;

        public ScoreDropDownHistogramPanel()
            : base()
        {
            initGUI();
        }

        private void initGUI()
        {
            //* * * * * * * * * * * * * * * *
            //dropdown panel
            //* * * * * * * * * * * * * * * * 
            dropdownPanel.Location = new Point(0, 0);
            dropdownPanel.Size = new Size(10, 50);
            dropdownPanel.Dock = DockStyle.Top;
            Controls.Add(dropdownPanel);

            //histogramDropDown
            dropdown.Location = new Point(10, 10);
            dropdown.Size = new Size(200, 50);
            dropdown.SelectedIndexChanged += Dropdown_SelectedIndexChanged;
            dropdown.DropDownStyle = RadDropDownStyle.DropDownList;
            this.dropdownPanel.Controls.Add(dropdown);

            //histogram
            histogram.Location = new Point(50, 0);
            histogram.Size = new Size(1200, 600);
            histogram.Dock = DockStyle.Bottom;
            histogram.showLegend(false);
            histogram.setXLabel(xLabel);
            histogram.setYLabel(yLabel);
            Controls.Add(histogram);
            
        }

        private void Dropdown_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
        {
            // Position -1 arrives when the selection is cleared, e.g. while the items are removed,
            // and must not trigger a build.
            if(e.Position != -1)
                buildHistogram(e.Position);
        }

        public void UpdateGUI(Run newlySelectedRun)
        {
            // Reference comparison: passing the same Run again leaves the dropdown and the
            // histogram untouched.
            if (this.selectedRun != newlySelectedRun)
            {
                this.nrOfSearches = newlySelectedRun.searchResultsPerSearch.Length;
                this.selectedRun = newlySelectedRun;

                if (dropdown.Items.Count > 0)
                    dropdown.Items.Clear();

                for (int i = 0; i < nrOfSearches; i++)
                    dropdown.Items.Add(new RadListDataItem(getName(i)));

                if (lastSelectedIndex >= 0 && lastSelectedIndex < dropdown.Items.Count)
                    dropdown.SelectedIndex = lastSelectedIndex;
                else
                    dropdown.SelectedIndex = 0;
            }
        }

        private void buildHistogram(int index)
        {
            histogram.clear();
            histogram.setTitle(getName(index));

            // With no precursors on the parent, nothing is loaded and the histogram stays empty
            // apart from its title.
            if (selectedRun.getParent().NrOfPrecursors != 0)
            {
                StoreManager.LoadPSMs(selectedRun.getParent());

                List<PSM> PSMs = selectedRun.PSMs();
                // psm.search is compared with the dropdown position, so dropdown entries map
                // one-to-one onto search indices.
                Double[] scores = PSMs.Where(psm => psm.search == index).Select(psm => psm.Score).ToArray();
                // e.g. scores {12.5, -3, -40} become {12.5, -10, -10}.
                for (int i = 0; i < scores.Length; i++)
                {
                    //Negative scores are shown as -10
                    if (scores[i] < 0)
                    {
                        scores[i] = -10;
                    }
                }

                DataSet1D data = new DataSet1D(scores, getName(index), false, false);

                histogram.addData(data);
                histogram.refreshChart();
                histogram.resetAxis();

                lastSelectedIndex = index;

                // The scores have already been copied into an array, so the PSMs are released
                // again right after drawing.
                StoreManager.ClearPSMsFromRAM(selectedRun.getParent());
            }
        }

        /// <summary>
        /// Indices 0 to 4 get ordinal names; from 5 on the name is "Search 5", "Search 6" and so
        /// on.
        /// </summary>
        public string getName(int i)
        {
            switch (i)
            {
                case 0:
                    return "Main search";
                case 1:
                    return "Second search";
                case 2:
                    return "Third search";
                case 3:
                    return "Fourth search";
                case 4:
                    return "Fifth search";
                default:
                    return "Search " + i;
            }
        }
    }
}
