/*
 * For a selected precursor, shows the sequence coverage of every protein in its protein groups,
 * with peptides of the same protein group coloured by whether they are proteotypic. Next to it is
 * a grid of combined meta data read from the FASTA files the experiment searched. The left side is
 * a scrollable stack of coverage panels drawn from a reusable pool: each doGetPanel call hides the
 * whole pool, then fills and shows one panel per protein that has a sequence. Digestion settings
 * are gathered from every super run of the experiment, and the protein is digested with each
 * distinct setting. A save handler renders the legend and all visible panels into one image file.
 */
namespace SearchEngine_GUI.Plots
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using lD = CustomDataStructures.BindableDictionary;
    using GuiTemplates;
    using pT = ProteomicsTools;
    using PTO = ProteomicsTools.TransferObjects;
    using sTO = SearchEngine_TransferObjects;
    using pL = ProcessLayer;
    using tP = ProteomicsTools.TransferObjects;
    using Telerik.WinControls.UI;
    using Digestion.GUI;
    using Telerik.WinControls.Data;

    public class ProteinCoveragePlottable : AbstractPlottable
    {
        //Colors
        private static RankedColor colorNotProteotypic = new RankedColor(2, GuiTemplates.TemplateColors.TELVOTRO_RED, "Is not Proteotypic");
        /// <summary>
        /// Ranks decide which colour wins when one peptide sequence is seen for several precursors.
        /// A higher rank replaces a lower one, so proteotypic (3) beats not proteotypic (2).
        /// </summary>
        private static RankedColor colorProteotypic = new RankedColor(3, GuiTemplates.TemplateColors.TELVOTRO_GREEN, "Is Proteotypic");
        private static RankedColor colorUnIdentified = new RankedColor(0, GuiTemplates.TemplateColors.BORDER_DARK, "Not Identified");

        private GridViewTemplate grid = new GridViewTemplate();

        private BorderlessPanel mainPanel = new BorderlessPanel();
        private SplitContainerTemplate mainSplit = new SplitContainerTemplate(Orientation.Vertical);

        /// <summary>
        /// Pool of coverage panels. Panels are only ever added, and between nodes they are hidden
        /// rather than removed, so their controls are reused.
        /// </summary>
        private List<SEProteinCoverageCollapsiblePanel> panelStock = new List<SEProteinCoverageCollapsiblePanel>();
        private RadScrollablePanel proteinCoverageMainPanel = new RadScrollablePanel();
        private ProteinCoverageLegendPanel legend = new ProteinCoverageLegendPanel();
        private BorderlessPanel proteinCoveragePanel = new BorderlessPanel();

        public ProteinCoveragePlottable()
        {
            this.mainPanel.Dock = DockStyle.Fill;

            this.mainSplit.Dock = DockStyle.Fill;

            this.grid.Dock = DockStyle.Fill;
            this.grid.noBorders();

            SplitPanelTemplate leftPanel = new SplitPanelTemplate();
            SplitPanelTemplate rightPanel = new SplitPanelTemplate();

            this.proteinCoverageMainPanel.PanelElement.Border.Width = 0;
            this.proteinCoverageMainPanel.Dock = DockStyle.Fill;
            
            this.legend.Dock = DockStyle.Top;
            this.legend.Padding = new Padding(50, 10, 0, 0);
            this.legend.Colors = new RankedColor[] { colorNotProteotypic, colorProteotypic};

          

            Telerik.WinControls.UI.RadPanel metaPanel = buildTMPPanel();
            metaPanel.Controls.Add(this.grid);

            leftPanel.Padding = new Padding(0, 0, 1, 0);
            rightPanel.Padding = new Padding(1, 0, 0, 0);

            leftPanel.SplitPanelElement.Border.BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            leftPanel.SplitPanelElement.Border.RightColor = TemplateColors.BORDER_DARK;

            rightPanel.SplitPanelElement.Border.BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            rightPanel.SplitPanelElement.Border.LeftColor = TemplateColors.BORDER_DARK;

            // The fill-docked scroll panel is added before the top-docked legend. WinForms docks
            // later-added controls first, so the legend takes the top strip and the scroll panel
            // fills the rest.
            leftPanel.Controls.Add(this.proteinCoverageMainPanel);
            leftPanel.Controls.Add(this.legend);
            rightPanel.Controls.Add(metaPanel);

            this.mainSplit.SplitPanels.Add(leftPanel);
            this.mainSplit.SplitPanels.Add(rightPanel);

            this.mainSplit.Dock = DockStyle.Fill;

            this.mainPanel.Controls.Add(this.mainSplit);
        }

        protected override Telerik.WinControls.UI.RadPanel doGetPanel(Telerik.WinControls.UI.RadTreeNode node)
        {
            // All pooled panels are hidden first, and only those refilled below become visible
            // again. This makes leftover panels from a previous node with more proteins disappear.
            this.resetPanelStock();

            this.proteinCoveragePanel.Text = "";

            if (node is SearchEngine_GUI.NodeObjects.PrecursorNode)
            {
                SearchEngine_TransferObjects.CachingObjects.Precursor prec = (node as SearchEngine_GUI.NodeObjects.PrecursorNode).Precursor;
                // Decoy precursors are refused with a message instead of being plotted.
                if(prec.IsDecoy)
                {
                    throw new GuiTemplates.BGSPlottingException("Plot can not be displayed for decoy.");
                }
                SearchEngine_TransferObjects.SuperRun sr = prec.SuperRun;
                SearchEngine_TransferObjects.Experiment experiment = sr.getParent();

                //Digestion heterogenity
                List<tP.ManagedFASTAFile> mfs = new List<tP.ManagedFASTAFile>();
                // mfs and digestOptions are parallel lists: index i pairs one FASTA file with one
                // set of digestion settings, and each pair is added only once. Example: two super
                // runs searching the same FASTA with equal settings add one entry; if the second
                // uses other missed cleavages, a second entry with the same FASTA is added.
                var digestOptions = new List<Digestion.DigestOptions>();
                foreach (SearchEngine_TransferObjects.SuperRun superrun in experiment)
                {

                    var analysissettings = (SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superrun.mainSearchAnalysisProfile;
                    var digest = new Digestion.DigestOptions(analysissettings.getEnzymeList(), analysissettings.getDigestionMode(), analysissettings.getMissedCleavages(), analysissettings.getMinLength(), analysissettings.getMaxLength(), analysissettings.getToggleMethionine());
                    foreach (tP.ManagedFASTAFile fasta in superrun.mainSearchManagedFastas)
                    {
                        // Finds every index where this FASTA file (compared with ==) is already
                        // stored. It then checks whether the digestion settings at any of those
                        // indices Equals the current settings.
                        var valsIdCombo = mfs.Select((x, i) => new { x, i }).Where(x => x.x == fasta);
                        var valCombo = digestOptions.Select((x, i) => new { x, i }).Where(x => valsIdCombo.Any(t => t.i == x.i)).Where(x => x.x.Equals(digest));
                        if (valCombo.ToList().Count <= 0) //No equal digestion was done yet. Add.
                        {
                            mfs.Add(fasta);
                            digestOptions.Add(digest);
                        }
                    }
                }

                // These are the precursors that share the selected precursor's protein group; they
                // decide which peptides are coloured in each panel.
                List<SearchEngine_TransferObjects.CachingObjects.Precursor> pl = sr.getPrecursorsOfSamePG(prec);
                var proteinGroups = prec.Meta.ProteinGroups;
                var panels = new List<Digestion.GUI.ProteinCoverageCollapsiblePanel>();
                int counter = 0;

                
                foreach (var pg in proteinGroups)
                {
                    foreach (var protein in pg.OfType<SearchEngine_TransferObjects.CachingObjects.Protein>())
                    {
                        string seq = protein.Sequence;
                        if (seq != null)
                        {
                            /*
                             * The protein coverage data source is a panel, which again is a member of panelStock. First, look for or create
                             * the appropriate panel.
                             */
                            SEProteinCoverageCollapsiblePanel sePanel = getPanelFromStock(counter);
                            sePanel.Visible = true;

                            //Paint the desired data in the prepared panel.
                            sePanel.SetData(protein, pl, digestOptions.ToArray());
                            //Add dataSource panel to the list of panels that need to be scrolled within the client.
                            panels.Add(sePanel);
                            // counter counts only proteins that have a sequence, so the pool slots
                            // used stay contiguous from 0.
                            counter++;
                        }
                    }
                }

                // When there is exactly one panel it is expanded right away; when there are
                // several, every panel starts collapsed.
                foreach (var panel in panels)
                {
                    //Open the first result directly. All following results are closed.
                    if (panels.Count == 1)
                    {
                        panel.Expand();
                    }
                    else
                    {
                        panel.Collapse();
                    }
                }


                // Combined meta for the precursor's protein group IDs is read from the FASTA files
                // in mfs, where a file may appear once per distinct digestion setting. The result
                // is wrapped in a bindable dictionary for the grid.
                var asdf = tP.ManagedFASTAFile.gatherAllCombinedMeta(prec.Meta.getPGsID(), mfs.ToArray(), true, true);
                grid.DataSource = new lD(asdf);
            }
            return this.mainPanel;
        }

        private void resetPanelStock()
        {
            foreach (SEProteinCoverageCollapsiblePanel sC in this.panelStock)
            {
                sC.Visible = false;
            }
        }

        private Telerik.WinControls.UI.RadPanel buildTMPPanel()
        {
            Telerik.WinControls.UI.RadPanel p = new BorderlessPanel();
            p.Dock = DockStyle.Fill;
            return p;
        }


        /// <param name="panelIndex"></param>
        /// <returns></returns>
        private SEProteinCoverageCollapsiblePanel getPanelFromStock(int panelIndex)
        {
            // Grows the pool until the requested index exists, and adds each new panel to the
            // scroll panel once. Example: with 2 pooled panels, index 3 creates two more and
            // returns the fourth.
            while (panelIndex >= this.panelStock.Count)
            {
                SEProteinCoverageCollapsiblePanel sC = new SEProteinCoverageCollapsiblePanel();

                this.panelStock.Add(sC);
                this.proteinCoverageMainPanel.Controls.Add(sC);
            }

            return this.panelStock[panelIndex];
        }

        private List<Tuple<int, int, bool?>> getSignifcantPeptideTuple(List<SearchEngine_TransferObjects.CachingObjects.Precursor> precursorList, string proteinSequence)
        {
            List<Tuple<int, int, bool?>> seqPos = new List<Tuple<int, int, bool?>>();

            // Returns one tuple per occurrence of each precursor's stripped sequence in the
            // protein: the start index, the peptide length and the precursor's proteotypic flag.
            foreach (SearchEngine_TransferObjects.CachingObjects.Precursor prec in precursorList)
            {
                string curSeq = prec.StrippedSequence;

                List<int> positions = this.getPositions(proteinSequence, curSeq);
                int peptideLength = curSeq.Length;

                for (int i = 0; i < positions.Count; i++)
                {
                    seqPos.Add(new Tuple<int, int, bool?>(positions[i], peptideLength, prec.Meta.IsProteotypic));
                }
            }

            return seqPos;
        }

        private List<int> getPositions(string source, string searchString)
        {
            List<int> retPos = new List<int>();

            int length = searchString.Length;
            // Starting at -length makes the first search begin at index 0. Each later search
            // starts after the end of the previous match, so matches never overlap. Example:
            // searching "AA" in "AAAA" gives 0 and 2, not 1.
            int counter = -length;
            while (true)
            {
                counter = source.IndexOf(searchString, counter + length);

                if (counter == -1)
                    break;

                retPos.Add(counter);
            }
            return retPos;
        }


        private const int numAminoAcids = 60;
        /// <summary>
        /// currLineCount is the length of the last line of s. While it exceeds 60, a newline plus
        /// two tabs is inserted so that the line breaks after 60 characters. Example: with 130 on
        /// the line, the first break goes 70 characters before the end, leaving 70; the second goes
        /// 10 before the end, leaving 10, which is passed back through ref. A line of exactly 60 is
        /// not broken.
        /// </summary>
        private string insertNewLines(ref int currLineCount, string s)
        {
            while (currLineCount > numAminoAcids)
            {
                // The position is counted from the end of s, so text inserted earlier does not
                // shift the next break.
                s = s.Insert(s.Length - (currLineCount - numAminoAcids), Environment.NewLine + "\t\t");
                currLineCount = currLineCount - numAminoAcids;
            }

            return s;
        }

        public override void resetAll()
        {
        }

        public override string getName()
        {
            return "Protein Sequence";
        }

        protected override void doRefresh()
        {
            if (this.selectedNode != null)
            {
                this.doGetPanel(this.selectedNode);
            }
        }

        private void SaveAsImage_Click(object sender, EventArgs e)
        {

            /////Define the Dialog
            SaveFileDialog fD = SmartFileDialog.getSaveFileDialog("SaveProteinCoverageImage");
            fD.Filter = "PNG (*.png)|*.png|JPG (*.jpg)|*.jpg|BMP (*.bmp)|*.bmp";
            fD.FileName = EnvironmentVariables.FileUtil.toValidFileName(this.selectedNode.Text);

            /////Get what panels need to be expand to show everything
            HashSet<SEProteinCoverageCollapsiblePanel> collapsedPanels = new HashSet<SEProteinCoverageCollapsiblePanel>();
            // Cancelling the dialog leaves the panels untouched and saves nothing.
            if (fD.ShowDialog() == DialogResult.OK)
            {
                // Visible collapsed panels are expanded and recalculated so the image shows their
                // full content. They are remembered so that only these are collapsed again
                // afterwards.
                foreach (SEProteinCoverageCollapsiblePanel c in this.panelStock)
                {
                    if (c.Visible && !c.IsExpanded)
                    {
                        collapsedPanels.Add(c);
                        c.Expand();
                        c.ReCalculate();

                    }
                }

                // Forces a repaint after expanding, before the panel heights are summed below.
                this.proteinCoverageMainPanel.Invalidate();
                this.proteinCoverageMainPanel.Refresh();

                /////Get New Height for image
                int legendHeight = this.legend.Height;
                // The image is as tall as the legend plus every visible panel, and as wide as the
                // scroll panel.
                int imageHeight = legendHeight;
                foreach(SEProteinCoverageCollapsiblePanel c in panelStock)
                {
                    if(c.Visible) imageHeight += c.Height;
                }

                /////Prepare Image
                Bitmap bmp = new Bitmap(proteinCoverageMainPanel.Width, imageHeight);
                // The legend is drawn at its own location. The panels are then shifted down by the
                // legend height so they sit below it in the image.
                legend.DrawToBitmap(bmp, new Rectangle(legend.Left, legend.Top, legend.Width, legend.Height));

                /////Drwa Panels into Image
                foreach (SEProteinCoverageCollapsiblePanel c in panelStock)
                {
                    if (c.Visible)
                    {
                        c.DrawToBitmap(bmp, new Rectangle(c.Left, c.Top + legendHeight, c.Width, c.Height));
                    }
                }

                ////Close Panels that were expanded /previously closed
                foreach(var c in collapsedPanels)
                {
                    // Restores the collapsed state of the panels that were expanded only for the
                    // image.
                    c.Collapse();
                }

                //////Save
                bmp.Save(fD.FileName);
                bmp.Dispose();
            }
        }

        /// <summary>
        /// A <see cref="ProteinCoverageCollapsiblePanel"/> that colorize peptide boxes with <see cref="RankedColor"/>s.
        /// </summary>
        class SEProteinCoverageCollapsiblePanel : ProteinCoverageCollapsiblePanel
        {
            /// <summary>
            /// Maps a stripped peptide sequence to the colour it is drawn in; the map is rebuilt on
            /// every SetData call.
            /// </summary>
            private Dictionary<string, RankedColor> peptideColorMap = new Dictionary<string, RankedColor>();

            public SEProteinCoverageCollapsiblePanel() : base()
            {
                // Each peptide box is coloured or hidden by the handler below while the base panel
                // paints.
                this.PaintingPeptideBox += proteinCoverage_PaintingPeptideBox;
            }

            private void proteinCoverage_PaintingPeptideBox(object sender, PaintingPeptideEventArgs e)
            {
                // The box's sequence is cut from the protein using the peptide's offset and
                // length, so it can be looked up in the colour map by plain sequence.
                string sequence = e.Protein.Sequence.Substring((int)e.Peptide.Offset, (int)e.Peptide.Length);

                RankedColor c = null;
                if(this.peptideColorMap.TryGetValue(sequence, out c))
                {
                    e.BorderColor = Color.Black;
                    e.FillColor = c;
                }
                else
                {
                    // Digested peptides that no precursor of the protein group matches are not
                    // drawn.
                    e.Visible = false;
                }
            }

            private RankedColor decideForColor(SearchEngine_TransferObjects.CachingObjects.Precursor prec)
            {
                // Proteotypic precursors get the green rank-3 colour; all others get the red
                // rank-2 colour.
                if(prec.Meta.IsProteotypic)
                {
                    return colorProteotypic;
                }
                else if(!prec.Meta.IsProteotypic)
                {
                    return colorNotProteotypic;
                }
                else return colorUnIdentified;
            }

            public void SetData(SearchEngine_TransferObjects.CachingObjects.Protein protein, List<SearchEngine_TransferObjects.CachingObjects.Precursor> precursorList, Digestion.DigestOptions[] digestOptions)
            {
                // The protein is wrapped as a digest protein for the digestion library, and its
                // inference ID is carried over.
                ProteomicsTools.TransferObjects.Digest.DigestProtein digestProtein = new ProteomicsTools.TransferObjects.Digest.DigestProtein(0, protein.Sequence, "","", false);
                digestProtein.InferenceId = protein.InferenceId;

                peptideColorMap.Clear();

                foreach(SearchEngine_TransferObjects.CachingObjects.Precursor prec in precursorList)
                {
                    string seq = prec.StrippedSequence;
                    RankedColor c = decideForColor(prec);

                    //colorize peptide with the highest ranked color found
                    if (!peptideColorMap.ContainsKey(seq) || peptideColorMap[seq].Rank < c.Rank)
                    {
                        this.peptideColorMap[seq] = c;
                    }
                }


                /*
                 * During a Digest, only valid amino acids are part of the result.
                 */
                var peptides = new HashSet<ProteomicsTools.TransferObjects.Digest.DigestPeptide>();
                // The protein is digested once per setting gathered in doGetPanel, with the
                // coloured sequences passed to the digester. The results are merged in a HashSet
                // before being handed to the base panel.
                foreach (var opt in digestOptions)
                {
                    var basicFasta = new ProteomicsTools.TransferObjects.Interfaces.BasicFasta(new[] { digestProtein });
                    var digester = new Digestion.DigestManager(basicFasta, this.peptideColorMap.Keys.ToArray(), opt, new ProteomicsTools.TransferObjects.Digest.DJB2());
                    peptides.UnionWith(digester.processAll());
                }
                base.SetData(digestProtein, peptides.ToList());
            }
        }
    }
}
