/*
 * Hosts a strip of analysis tabs plus a load panel for adding raw files or a raw folder. While the
 * strip is empty, the load panel floats directly over it and follows this panel's size. Once any
 * tab exists, the load panel moves into a dedicated load tab and is docked to fill it. The load
 * panel's buttons lead through newAnalysis and getNewAnalysisPage, which show a file or folder
 * dialog and then a setup form, and on confirmation add an AnalysisPage built from that form's
 * pipeline. Other callers read or select experiments by tab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GuiTemplates;
using GuiTemplates.BGSGUIDesign;
using ObserverLib;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline;
using Telerik.WinControls.Enumerations;
using System.Linq;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI {
    /// <summary>
    /// This panel is used to review the result from each software component in the process layer.
    /// </summary>
    public class ReviewPanel : TELVOTROMenuPanel {

        //GUI controls
        RadPageView analysisTabPanel = new RadPageView();        
        /// <summary>
        /// Tab that hosts loadPanel while analysis tabs exist; the strip's new-item button adds it
        /// on demand, and it is removed again after a new analysis is created.
        /// </summary>
        LoadAnalysisPage loadPage;
        /// <summary>
        /// Has two possible parents: this panel while the strip is empty, and loadPage otherwise.
        /// </summary>
        LoadAnalysisPanel loadPanel = new LoadAnalysisPanel();
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ReviewPanel() {
            //init tab panel            
            analysisTabPanel.ViewElement.ContentArea.BackColor = TemplateColors.BACKCOLOR;
            analysisTabPanel.ViewElement.ContentArea.Padding = new Padding(1);
            analysisTabPanel.ViewElement.ShowItemCloseButton = true;

            // The cast assumes the page view uses the strip view; otherwise viewElement is null
            // and the next line throws.
            RadPageViewStripElement viewElement = analysisTabPanel.ViewElement as RadPageViewStripElement;
            // enable possibility for rearanging tabs 
            viewElement.ItemDragMode = PageViewItemDragMode.Preview;
            // Showing the new-item button at the end of the strip is what raises NewPageRequested,
            // which is handled below by opening loadPage.
            viewElement.NewItemVisibility = StripViewNewItemVisibility.End;
            viewElement.ContentArea.BorderColor = TemplateColors.BORDER_DARK;

            analysisTabPanel.Dock = DockStyle.Fill;           
            Controls.Add(analysisTabPanel);

            //hook up observers
            analysisTabPanel.NewPageRequested += analysisTabPanel_NewPageRequested;
            analysisTabPanel.SelectedPageChanged += analysisTabPanel_SelectedPageChanged;
            // Keeps the floating load panel's bounds in step with the tab panel; see
            // ReviewPanel_SizeChanged.
            this.SizeChanged += ReviewPanel_SizeChanged;
            
            //init load page
            loadPage = new LoadAnalysisPage(loadPanel);

            //add load data panel
            loadPanel.Dock = DockStyle.None;
            // Added straight to this panel rather than to the strip so it can cover the empty
            // strip; BringToFront puts it above analysisTabPanel, which was added first.
            Controls.Add(loadPanel);
            loadPanel.BringToFront();

            //hook up event listeners to the buttons
            loadPanel.spanSearchSpace.Items["addFile"].Click += newExperiment_Click;
            loadPanel.spanSearchSpace.Items["addFolder"].Click += newRawDirExperiment_Click;
        }

        private void newExperiment_Click(object sender, EventArgs e) {
            newAnalysis(null, false);
        }

        private void newRawDirExperiment_Click(object sender, EventArgs e) {
            newAnalysis(null, true);
        }
            
        /// <summary>
        /// Request a new tabpage within the page-strip.
        /// </summary>
        public void newAnalysis(AnalysisPage analysisPage, bool useDirectoriesAsRAW = false) {
            bool addPage = false;

            // Only a null page starts the dialog flow; a cancelled or rejected dialog returns
            // null, which leaves addPage false and keeps the load tab open.
            if (analysisPage == null) {
                analysisPage = getNewAnalysisPage(useDirectoriesAsRAW);
                addPage = (analysisPage != null);
            }

            // After a successful add, the load tab is taken out of the strip until the user asks
            // for it again with the new-item button.
            if (addPage) {
                //remove new analysis page
                if (analysisTabPanel.Pages.Contains(loadPage))
                    analysisTabPanel.Pages.Remove(loadPage);
            }
        }

        /// <summary>
        /// Returns a new analysis page.
        /// </summary>
        public AnalysisPage getNewAnalysisPage(bool useDirectoriesAsRAW) {

            SetupExperimentForm setupForm = null; DialogResult setupFormResult = DialogResult.Cancel;

            if (useDirectoriesAsRAW) {
                string selectedPath;
                DialogResult folderResult = SmartFileDialog.getFolderBrowserDialog(MasterForm.Instance, "LoadRawFolder", out selectedPath, "", true);
                // Folder mode accepts only a path ending in ".d", compared case-insensitively; any
                // other folder, or cancelling, leaves setupFormResult at Cancel, so the method
                // returns null.
                if (folderResult == DialogResult.OK && selectedPath.ToLower().EndsWith(".d")) {
                    // The last argument is the negated folder flag, so it is false here and true
                    // in the file branch.
                    setupForm = new SetupExperimentForm(new [] { selectedPath }, false, null, SetupExperimentForm.SetupMode.NEW_EXPERIMENT, !useDirectoriesAsRAW);
                    setupForm.StartPosition = FormStartPosition.CenterParent;
                    setupFormResult = setupForm.ShowDialog();
                }
            } else {
                OpenFileDialog openFile = new OpenFileDialog();
                // Several files may be chosen; all of them go to one setup form, and so into one
                // pipeline and one tab.
                openFile.Multiselect = true;                
                    
                openFile.Filter = 
                    "All Supported Files (*.raw, *.wiff, *.yep, *.baf, *.htrms)|*.raw;*.wiff;*.yep;*.baf;*.htrms|" +
                    "Thermo Raw File (*.raw)|*.raw|" +
                    "ABSciex wiff File (*.wiff)|*.wiff|" +
                    "Bruker yep File (*.yep)|*.yep|" +
                    "Fensatix HRM File (*.htrms)|*.htrms|" +
                    "All files (*.*)|*.*";

                if (openFile.ShowDialog() == DialogResult.OK) {
                    setupForm = new SetupExperimentForm(openFile.FileNames, false, null, SetupExperimentForm.SetupMode.NEW_EXPERIMENT, !useDirectoriesAsRAW);
                    setupForm.StartPosition = FormStartPosition.CenterParent;
                    setupFormResult = setupForm.ShowDialog();
                }
            }          
            
            //adding new analysis page
            if (setupFormResult == DialogResult.OK) {
                //Add new result view
                Cursor.Current = Cursors.WaitCursor;                

                // setupForm is non-null here because setupFormResult only becomes OK after a form
                // was shown.
                AbstractPipeline pcLayer = setupForm.getPipeline();
                
                AnalysisPage newAnalysisPage = new AnalysisPage(pcLayer);                              
                newAnalysisPage.Dock = DockStyle.Fill;                

                analysisTabPanel.Pages.Add(newAnalysisPage);
                analysisTabPanel.SelectedPage = newAnalysisPage;
                // The title is set after selecting the page so that SelectedPage refers to the new
                // tab; it comes from the pipeline's experiment name.
                analysisTabPanel.SelectedPage.Text = pcLayer.Experiment.ExperimentName;
                // The cursor is restored before returning the page.
                Cursor.Current = Cursors.Default;
                return newAnalysisPage;
            }

            return null;
        }

        /// <summary>
        /// Reuses the single loadPage if it is already a tab, otherwise appends it, and selects it
        /// in either case.
        /// </summary>
        private void analysisTabPanel_NewPageRequested(object sender, EventArgs e) {
            if (analysisTabPanel.Pages.Contains(loadPage)) {
                analysisTabPanel.SelectedPage = loadPage;
            } else {
                analysisTabPanel.Pages.Add(loadPage);
                analysisTabPanel.SelectedPage = loadPage;
            }
        }

        private void ReviewPanel_SizeChanged(object sender, EventArgs e) {
            // The floating panel is inset from the tab panel, for example a tab panel at (0,0)
            // sized 800x600 puts loadPanel at (20,30) with size 770x560.
            loadPanel.Location = new Point(analysisTabPanel.Left + 20, analysisTabPanel.Top + 30);
            loadPanel.Size = new Size(analysisTabPanel.Width - 30, analysisTabPanel.Height - 40);
        }

        private void analysisTabPanel_SelectedPageChanged(object sender, EventArgs e) {
            // With no tabs, loadPanel is put back on this panel (unless already there) and floated
            // on top; with any tab, it is taken off this panel and docked to fill loadPage, whose
            // controls are cleared first so loadPanel is its only child.
            if(analysisTabPanel.Pages.Count == 0  && !Controls.Contains(loadPanel)) {
                loadPanel.Dock = DockStyle.None;
                Controls.Add(loadPanel);
                loadPanel.BringToFront();
            }else if(analysisTabPanel.Pages.Count > 0) {
                Controls.Remove(loadPanel);
                loadPanel.Dock = DockStyle.Fill;
                loadPage.Controls.Clear();
                loadPage.Controls.Add(loadPanel);
            }
        }

        public void setActiveExperimentTab(Experiment e) {
            if (e != null) {
                // Selects each page whose experiment equals e, so with several matches the last
                // one stays selected; a null e or no match leaves the selection unchanged.
                foreach (RadPageViewPage anl in analysisTabPanel.Pages) { //maybe not the best way to get all tabs
                    AnalysisPage analPage = anl as AnalysisPage;
                    if(analPage!=null && analPage.getExperiment().Equals(e)) {
                        analysisTabPanel.SelectedPage = anl;
                    }
                }
            }
        }

        public Experiment[] getAllExperiments() {
            if (analysisTabPanel.Pages.Count > 0) {
                // Sized by all tabs, but only analysis tabs fill it, in tab order, so any other
                // tab such as loadPage leaves a null at the end; for example, tabs [A1, load, A2]
                // give [e1, e2, null].
                Experiment[] result = new Experiment[analysisTabPanel.Pages.Count];
                int page = 0;
                foreach (RadPageViewPage anl in analysisTabPanel.Pages) { //maybe not the best way to get all tabs
                    if (anl is AnalysisPage) {
                        Experiment currExp = ((AnalysisPage)anl).getExperiment();
                        result[page++] = currExp;
                    }
                }
                return result;
            }
            // With no tabs at all the result is null, not an empty array.
            return null;
        }

        /// <summary>
        /// The selected experiment's index in getAllExperiments, which counts analysis tabs only.
        /// </summary>
        public int getActiveExperimentIndex() {
            if(analysisTabPanel.SelectedPage != null) {
                // Counts the analysis tabs before the selected one, which matches its slot in
                // getAllExperiments; for example, tabs [A1, load, A2] with A2 selected: IndexOf
                // gives 2, Take(2) keeps A1 and load, and one of those is an AnalysisPage, so the
                // result is 1.
                return analysisTabPanel.Pages.Take(analysisTabPanel.Pages.IndexOf(analysisTabPanel.SelectedPage)).OfType<AnalysisPage>().Count();
            }
            // No selection falls back to 0, the same value that selecting the first analysis tab
            // gives.
            return 0;
        }
    }
}
