/*
 * Provides a WinForms editor for a signed chemical composition. Element buttons, a periodic table
 * dialog or ParseFormula add one atom at a time to the formular dictionary, with a +1 or -1 count
 * chosen by the sign button. updateFormular then renders that dictionary as HTML in
 * formulaTextBox. The dictionary is the shared state: each path that changes it then calls
 * updateFormular, and ClearFormula_Click and ParseFormula reset both together.
 * ChemicalFormularComparer puts added elements before removed ones. The nested
 * CompositionEditorForm hosts the panel as a dialog and, on OK or Return, copies getSimpleFormula
 * and the name into public fields for the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ProteomicsTools.GUIElements;
using GuiTemplates;
using ProteomicsTools.Molecule;
using ProteomicsTools;

namespace ModificationDesigner
{
    public class CompositionEditorPanel : UserControl
    {
        #region private members
        /// <summary>
        /// Maps each element to itself so the stored instance can be found by an equal key and its
        /// Count changed in place. Count holds the net number of atoms added (positive) or removed
        /// (negative), and an entry stays even after its count returns to zero.
        /// </summary>
        private SortedDictionary<ChemicalElement, ChemicalElement> formular = new SortedDictionary<ChemicalElement, ChemicalElement>();
        #endregion

        #region Constants
        private const int LABEL_HEIGHT = 20;
        private const int LABEL_WIDTH = 100;
        /// <summary>
        /// Besides spacing, ParseFormula uses this value of 10 as the base when accumulating
        /// digits, so changing it alters parsing too.
        /// </summary>
        private const int BUF = 10;
        private const int BUF_VERT = 20;

        private const int LABEL_X = 20;
        private const int FIELDS_X = 130;
        private const int FIELDS_WIDTH = 200;

        private const int NAME_Y = 20;
        private const int FORM_Y = 60;
        private const int BUTT_Y = 100;
        private const int BUTTON_WIDTH = 56;
        private const int BUTTON_HEIGHT = 52;
        /// <summary>
        /// Works out to 200 + 100 = 300; OK_Y becomes 172 + 20 + 10 = 202, just below the periodic
        /// table link, and CompositionEditorForm reuses LINK_X as its height.
        /// </summary>
        private const int LINK_X = FIELDS_WIDTH + FIELDS_WIDTH / 2;
        private const int PERTABLE_Y = 172;
        private const int OK_Y = PERTABLE_Y + LABEL_HEIGHT + BUF;
        #endregion

        private bool UseCMIDNotation = true;

        #region public constructor

        public CompositionEditorPanel(ChemicalFormula formula, bool useCMIDNotation = true)
        {
            InitializeComponent();

            UseCMIDNotation = useCMIDNotation;

            // Handlers are attached to the action part of each split button, so only a press on
            // its face adds an atom or flips the sign; splitButton_MouseDown finds the owning
            // button through the action element's Tag.
            signButton.DropDownButtonElement.ActionButton.MouseDown += new MouseEventHandler(signActionButton_MouseDown);
            H_Button.DropDownButtonElement.ActionButton.MouseDown += new MouseEventHandler(splitButton_MouseDown);
            O_Button.DropDownButtonElement.ActionButton.MouseDown += new MouseEventHandler(splitButton_MouseDown);
            N_Button.DropDownButtonElement.ActionButton.MouseDown += new MouseEventHandler(splitButton_MouseDown);
            S_Button.DropDownButtonElement.ActionButton.MouseDown += new MouseEventHandler(splitButton_MouseDown);
            C_Button.DropDownButtonElement.ActionButton.MouseDown += new MouseEventHandler(splitButton_MouseDown);

            ChemicalElementSplitButton.initElementButtionGUI(signButton);
            // Starts at Items[0], the "+" menu item, matching the "+" text set in
            // InitializeComponent, so atoms are added until the sign is flipped.
            signButton.DefaultItem = signButton.Items[0];

            showPeriodicTableLink.Click += new EventHandler(showPeriodicTableLink_Click);
            clearFormulaLink.Click += new EventHandler(ClearFormula_Click);

            // The given formula goes to the text box only; formular starts empty until an element
            // is added or ParseFormula runs.
            formulaTextBox.ChemicalFormula = formula;
        }

        #endregion

        #region button methods

        /// <summary>
        /// Empties the dictionary and the displayed text together, so enterOrEditCompositionClicked
        /// never sees text without entries or entries without text after a clear.
        /// </summary>
        private void ClearFormula_Click(object sender, EventArgs e)
        {
            formular.Clear();
            formulaTextBox.DocumentText = "";
        }

        #endregion

        #region SQX Format Handling

        private void savedModsDrowDownList_CreatingVisualListItem(object sender, Telerik.WinControls.UI.CreatingVisualListItemEventArgs args)
        {
            args.VisualItem = new ListVisualItemWithLinkLabelRight();
        }

        #endregion

        #region PeriodicTable

        /// <summary>
        /// Shows the periodic table modally; while it is open each ElementSelected event adds one
        /// atom with the current sign. Removing a new delegate to the same method matches the one
        /// added, so the handler is detached afterwards. FindForm() must return the hosting form
        /// because its Icon is read.
        /// </summary>
        void showPeriodicTableLink_Click(object sender, EventArgs e)
        {
            Form frm = new Form();
            frm.Size = new Size(1030, 600);
            ProteomicsTools.GUIElements.PeriodicTablePanel periodicTable = new ProteomicsTools.GUIElements.PeriodicTablePanel();
            frm.Icon = FindForm().Icon;
            frm.Text = "Periodic Table of Elements";
            frm.AutoScroll = true;
            periodicTable.Dock = DockStyle.Fill;
            frm.Controls.Add(periodicTable);
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterParent;
            periodicTable.ElementSelected += new ElementSelectedEventHandler(periodicTable_ElementSelected);
            frm.ShowDialog();
            periodicTable.ElementSelected -= new ElementSelectedEventHandler(periodicTable_ElementSelected);
            frm.Dispose();
        }

        private void periodicTable_ElementSelected(object sender, ChemicalElement element)
        {
            addToFormula(element, signButton.Text);
            updateFormular();
        }
        #endregion

        #region Handling formula ChemicalElementSplitButton
        /// <summary>
        /// Flips between the "+" and "-" menu items and copies the chosen item's text to the
        /// button, since addToFormula reads signButton.Text, not the default item.
        /// </summary>
        private void signActionButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (signButton.DefaultItem == signButton.Items[0])
            {
                signButton.DefaultItem = signButton.Items[1];
            }
            else
            {
                signButton.DefaultItem = signButton.Items[0];
            }
            signButton.Text = signButton.DefaultItem.Text;
        }
        private void drowDownList_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
        }
        #endregion

        #region private methods
        private void splitButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Relies on the action element's Tag holding its RadSplitButton; any other Tag makes
            // the cast throw. Only a ChemicalElement default item is added, so a button whose
            // default is another item type does nothing.
            Telerik.WinControls.UI.ActionButtonElement actionButton = (Telerik.WinControls.UI.ActionButtonElement)sender;
            Telerik.WinControls.UI.RadSplitButton splitButton = (Telerik.WinControls.UI.RadSplitButton)actionButton.Tag;
            if (splitButton.DefaultItem is ChemicalElement)
            {
                ChemicalElement chemicalElement = (ChemicalElement)splitButton.DefaultItem;
                addToFormula(chemicalElement, signButton.Text);
                updateFormular();
            }
        }

        /// <summary>
        /// Copies the element so the button's own item is never changed, and stores the copy only
        /// when no equal key exists; otherwise the stored instance is updated and the copy dropped.
        /// Any sign other than "+" counts as minus, so two "+" presses and one "-" press on the
        /// same element leave a net change of +1.
        /// </summary>
        private void addToFormula(ChemicalElement chemicalElement, string sign)
        {
            chemicalElement = chemicalElement.Copy();
            if (!formular.ContainsKey(chemicalElement))
            {
                formular[chemicalElement] = chemicalElement;
            }
            int signCount = sign.Equals("+") ? 1 : -1;
            formular[chemicalElement].Count += signCount;
        }

        /// <summary>
        /// Turns one parsed term into repeated single-atom adds, with a zero abundance meaning one
        /// atom. Only H, C, N, O and S are resolved; other elements, or an isotope whose text
        /// matches no item's IsotopeSymbol, add nothing. For sign "+", isotope 13, element "C" and
        /// abundance 2, the lookup text is "13C" and two +1 adds follow.
        /// </summary>
        private void addToFormula(string sign, string element, int isotope, int abundance)
        {
            abundance = abundance != 0 ? abundance : 1;

            string isotop = sign;
            isotop += isotope > 0 ? isotope.ToString() : "";
            isotop += element;
            isotop += abundance > 1 ? abundance.ToString() : "";

            Telerik.WinControls.UI.RadSplitButton splitButton = null;

            if (element.Equals("H")) splitButton = H_Button;
            if (element.Equals("C")) splitButton = C_Button;
            if (element.Equals("N")) splitButton = N_Button;
            if (element.Equals("O")) splitButton = O_Button;
            if (element.Equals("S")) splitButton = S_Button;

            if (splitButton != null)
            {
                string text = (isotope > 0 ? isotope.ToString() : "") + element;
                ChemicalElement ce = null;
                foreach(var item in splitButton.Items)
                {
                    if (item is ChemicalElement && ((ChemicalElement)item).IsotopeSymbol.Equals(text))
                    {
                        ce = (ChemicalElement)item;
                        break;
                    }
                }
                for (int i = 0; ce != null && i < abundance; i++)
                {
                    addToFormula(ce, sign);
                }
            }
        }

        /// <summary>
        /// Sums MassNumber times net Count over all entries: mass number 13 with Count 2 plus mass
        /// number 1 with Count -1 gives 26 - 1 = 25.
        /// </summary>
        private int getMassDifference()
        {
            int massDiff = 0;
            var elementsInFormula = formular.Values.ToList();
            foreach (ChemicalElement ce in elementsInFormula)
            {
                massDiff += ce.MassNumber * ce.Count;
            }

            return massDiff;
        }

        /// <summary>
        /// Gives "+25" for 25, "-7" for -7 and an empty string for zero, since negative numbers
        /// already carry their sign.
        /// </summary>
        private string getMassDiffString()
        {
            string md = "";
            int massDiff = getMassDifference();
            if (massDiff > 0) md += "+" + massDiff.ToString();
            else if (massDiff < 0) md += massDiff.ToString();
            return md;
        }

        /// <summary>
        /// Concatenates each entry's getFormula() in comparer order, zero-count entries included;
        /// CompositionEditorForm returns this text as composition.
        /// </summary>
        private string getSimpleFormula()
        {
            StringBuilder formulartext = new StringBuilder();
            var elementsInFormula = formular.Values.ToList();
            elementsInFormula.Sort(new ChemicalFormularComparer());
            foreach (ChemicalElement ce in elementsInFormula)
            {
                formulartext.Append(ce.getFormula());
            }
            return formulartext.ToString();
        }

        /// <summary>
        /// Skips zero counts and writes a sign only when it differs from the previous entry's.
        /// Because the comparer puts positive counts first, output is at most one " + " group then
        /// one " - " group: two added elements and one removed give " + ", both added elements'
        /// HTML, then " - " and the removed one's HTML.
        /// </summary>
        public string getComplexHTMLFormula()
        {
            StringBuilder formulartext = new StringBuilder();
            var elementsInFormula = formular.Values.ToList();
            elementsInFormula.Sort(new ChemicalFormularComparer());
            string signLast = "";
            string sign = "";
            foreach (ChemicalElement ce in elementsInFormula)
                if (ce.Count != 0)
                {
                    sign = ce.Count > 0 ? " + " : ce.Count < 0 ? " - " : "";
                    if (!sign.Equals(signLast))
                    {
                        formulartext.Append(sign);
                    }
                    formulartext.Append(ce.getHTMLFormula());
                    signLast = sign;
                }
            return formulartext.ToString();
        }

        /// <summary>
        /// Rebuilds formular from text where every term starts with + or -, then optional isotope
        /// digits, a one-character element and optional count digits. Digits before the element
        /// build isotope and digits after it build abundance, both in base 10 via BUF. Each new
        /// sign flushes the previous term and the end flushes the last, so "+13C2-H" yields (+, C,
        /// 13, 2) then (-, H, 0, 0), the latter counted as one atom.
        /// </summary>
        public void ParseFormula(string formula)
        {
            formular.Clear();
            formulaTextBox.DocumentText = "";
            formula = formula.Trim();
            string sign = null;
            string element = null;
            int isotope = 0;
            int abundance = 0;
            int number;
            for (int i = 0; i < formula.Length; i++)
            {
                if (formula[i] == '+' || formula[i] == '-')
                {
                    if (sign != null)
                    {
                        addToFormula(sign, element, isotope, abundance);
                        abundance = 0;
                        isotope = 0;
                        element = null;
                    }
                    sign = formula[i] + "";
                }
                else if (int.TryParse(formula[i] + "", out number) && element == null)
                {
                    isotope = isotope * BUF + number;
                }
                else if (int.TryParse(formula[i] + "", out number) && element != null)
                {
                    abundance = abundance * BUF + number;
                }
                else
                {
                    // Any character that is neither a sign nor a digit becomes the element,
                    // replacing an earlier one, so only single-character symbols survive.
                    element = formula[i] + "";
                }
            }

            if (sign != null)
            {
                addToFormula(sign, element, isotope, abundance);
            }

            updateFormular();
        }

        private void updateFormular()
        {
            // Wraps the formula in HTML with this control's font name and its size truncated to
            // whole points, so the rendered text matches the panel.
            string formulaText = "<html><font face=\"" + Font.Name + "\"><span style=\"font-size:" + ((int)this.Font.Size).ToString() + "pt\">";
            formulaText += getComplexHTMLFormula();
            formulaText += "<sup> </sup><sub> </sub></span></font></html>";
            // This text is never empty because of the wrapping tags, even when the dictionary
            // holds nothing; enterOrEditCompositionClicked treats only an empty DocumentText as no
            // composition.
            formulaTextBox.DocumentText = formulaText;
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.H_Button = new ProteomicsTools.GUIElements.ChemicalElementSplitButton("H", true);
            this.C_Button = new ProteomicsTools.GUIElements.ChemicalElementSplitButton("C", true);
            this.N_Button = new ProteomicsTools.GUIElements.ChemicalElementSplitButton("N", true);
            this.O_Button = new ProteomicsTools.GUIElements.ChemicalElementSplitButton("O", true);
            this.S_Button = new ProteomicsTools.GUIElements.ChemicalElementSplitButton("S", true);
            this.formulaLabel = new Telerik.WinControls.UI.RadLabel();
            this.formulaTextBox = new ProteomicsTools.GUIElements.ChemicalFormulaTextBox();
            this.clearFormulaLink = new GuiTemplates.LinkLabelTemplate("Clear");

            this.signButton = new Telerik.WinControls.UI.RadSplitButton();
            this.radMenuItem1 = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuItem2 = new Telerik.WinControls.UI.RadMenuItem();
            this.showPeriodicTableLink = new GuiTemplates.LinkLabelTemplate("Periodic Table");
            this.composition_OKLink = new GuiTemplates.LinkLabelTemplate("OK");
            this.nameLabel = new Telerik.WinControls.UI.RadLabel();
            this.nameTextBox = new Telerik.WinControls.UI.RadTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.H_Button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.C_Button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.N_Button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.O_Button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.S_Button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formulaLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.signButton)).BeginInit();
            this.SuspendLayout();

            this.nameLabel.Location = new System.Drawing.Point(LABEL_X, NAME_Y);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            this.nameLabel.TabIndex = 2;
            this.nameLabel.Text = "Name";

            this.nameTextBox.Location = new System.Drawing.Point(FIELDS_X, NAME_Y);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(FIELDS_WIDTH, LABEL_HEIGHT);

            // formulaLabel
            // 
            this.formulaLabel.Location = new System.Drawing.Point(LABEL_X, FORM_Y);
            this.formulaLabel.Name = "formulaLabel";
            this.formulaLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            this.formulaLabel.TabIndex = 2;
            this.formulaLabel.Text = "Chemical Formula";

            // formulaTextBox
            // 
            this.formulaTextBox.Location = new System.Drawing.Point(FIELDS_X, FORM_Y - LABEL_HEIGHT);
            this.formulaTextBox.Name = "formulaTextBox";
            this.formulaTextBox.Size = new System.Drawing.Size(FIELDS_WIDTH, LABEL_HEIGHT * 2);
            this.formulaTextBox.BackColor = Color.White;
            this.formulaTextBox.TabIndex = 3;

            // clearFormulaLink
            // 
            this.clearFormulaLink.Location = new System.Drawing.Point(FIELDS_X + FIELDS_WIDTH, FORM_Y - LABEL_HEIGHT);


            // signButton
            //
            this.signButton.DropDownButtonElement.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.radMenuItem1, this.radMenuItem2
            });
            this.signButton.Location = new System.Drawing.Point(LABEL_X, BUTT_Y);
            this.signButton.Name = "signButton";
            this.signButton.Size = new System.Drawing.Size(28, BUTTON_HEIGHT);
            this.signButton.TabIndex = 1;
            this.signButton.Text = "+";

            // 
            // radMenuItem1
            // 
            this.radMenuItem1.AccessibleDescription = "+";
            this.radMenuItem1.AccessibleName = "+";
            this.radMenuItem1.Name = "radMenuItem1";
            this.radMenuItem1.Text = "+";
            this.radMenuItem1.Visibility = Telerik.WinControls.ElementVisibility.Visible;

            // 
            // radMenuItem2
            // 
            this.radMenuItem2.AccessibleDescription = "-";
            this.radMenuItem2.AccessibleName = "-";
            this.radMenuItem2.Name = "radMenuItem2";
            this.radMenuItem2.Text = "-";
            this.radMenuItem2.Visibility = Telerik.WinControls.ElementVisibility.Visible;

            // H_Button
            // 
            this.H_Button.Location = new System.Drawing.Point(58, BUTT_Y);
            this.H_Button.Name = "H_Button";
            this.H_Button.Size = new System.Drawing.Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            this.H_Button.TabIndex = 0;
            // 
            // C_Button
            // 
            this.C_Button.Location = new System.Drawing.Point(124, BUTT_Y);
            this.C_Button.Name = "C_Button";
            this.C_Button.Size = new System.Drawing.Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            this.C_Button.TabIndex = 1;
            // 
            // N_Button
            // 
            this.N_Button.Location = new System.Drawing.Point(190, BUTT_Y);
            this.N_Button.Name = "N_Button";
            this.N_Button.Size = new System.Drawing.Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            this.N_Button.TabIndex = 1;
            // 
            // O_Button
            // 
            this.O_Button.Location = new System.Drawing.Point(256, BUTT_Y);
            this.O_Button.Name = "O_Button";
            this.O_Button.Size = new System.Drawing.Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            this.O_Button.TabIndex = 1;
            // 
            // S_Button
            // 
            this.S_Button.Location = new System.Drawing.Point(322, BUTT_Y);
            this.S_Button.Name = "S_Button";
            this.S_Button.Size = new System.Drawing.Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            this.S_Button.TabIndex = 1;
            // 
            // showPeriodicTableLink
            // 
            this.showPeriodicTableLink.Location = new System.Drawing.Point(LINK_X, PERTABLE_Y);
            this.showPeriodicTableLink.Size = new System.Drawing.Size(BUTTON_WIDTH - 6, LABEL_HEIGHT);
            // 
            // composition_OKLink
            // 
            this.composition_OKLink.Location = new System.Drawing.Point(LINK_X, OK_Y);
            this.composition_OKLink.Size = new System.Drawing.Size(25, LABEL_HEIGHT);
            // 
            // CompositionEditorPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.signButton);
            this.Controls.Add(this.clearFormulaLink);

            this.Controls.Add(this.formulaTextBox);
            this.Controls.Add(this.formulaLabel);
            this.Controls.Add(this.S_Button);
            this.Controls.Add(this.O_Button);
            this.Controls.Add(this.N_Button);
            this.Controls.Add(this.C_Button);
            this.Controls.Add(this.H_Button);
            this.Controls.Add(this.showPeriodicTableLink);
            this.Controls.Add(this.composition_OKLink);
            this.Name = "CompositionEditorPanel";
            this.Size = new System.Drawing.Size(400, FIELDS_WIDTH);
            ((System.ComponentModel.ISupportInitialize)(this.H_Button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.C_Button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.N_Button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.O_Button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.S_Button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formulaLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.signButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ProteomicsTools.GUIElements.ChemicalElementSplitButton H_Button;
        private ProteomicsTools.GUIElements.ChemicalElementSplitButton C_Button;
        private ProteomicsTools.GUIElements.ChemicalElementSplitButton N_Button;
        private ProteomicsTools.GUIElements.ChemicalElementSplitButton O_Button;
        private ProteomicsTools.GUIElements.ChemicalElementSplitButton S_Button;
        private Telerik.WinControls.UI.RadLabel formulaLabel;
        private ProteomicsTools.GUIElements.ChemicalFormulaTextBox formulaTextBox;
        private GuiTemplates.LinkLabelTemplate clearFormulaLink;
        private Telerik.WinControls.UI.RadSplitButton signButton;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem1;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem2;
        private GuiTemplates.LinkLabelTemplate showPeriodicTableLink;
        private GuiTemplates.LinkLabelTemplate composition_OKLink;
        private Telerik.WinControls.UI.RadLabel nameLabel;
        public Telerik.WinControls.UI.RadTextBox nameTextBox;
        #endregion
        #endregion

        #region Class Definitions
        public class ChemicalFormularComparer : IComparer<ChemicalElement>
        {
            /// <summary>
            /// Sorts entries with non-negative counts before negative ones and falls back to
            /// ChemicalElement's own ordering within each group; for counts -1 and 2, signA is 1
            /// and signB 0, so the removed element sorts after.
            /// </summary>
            public int Compare(ChemicalElement a, ChemicalElement b)
            {
                int signA = a.Count < 0 ? 1 : 0;
                int signB = b.Count < 0 ? 1 : 0;
                int compSign = signA.CompareTo(signB);
                if (compSign == 0)
                {
                     compSign = a.CompareTo(b);
                }
                return compSign;


            }
        }

        /// <summary>
        /// Dialog wrapper around the panel; after it closes with DialogResult.OK the caller reads
        /// composition and compositionName.
        /// </summary>
        public class CompositionEditorForm : TELVOTROSmartSizeForm
        {
            #region Public Pro
            public CompositionEditorPanel compositionEditorPanel;
            public string composition = "";
            public string compositionName = "";
            #endregion

            #region public constructir
            public CompositionEditorForm(ChemicalFormula formula, bool nameEnabled) : base("CompositionEditor")
            {
                compositionEditorPanel = new CompositionEditorPanel(formula);
                StartPosition = FormStartPosition.CenterParent;
                ShowInTaskbar = false;
                this.Text = "Composition Editor";
                FormBorderStyle = FormBorderStyle.FixedDialog;
                compositionEditorPanel.Dock = DockStyle.Fill;
                // LINK_X is 300, so the dialog is 400 by 300 pixels.
                Size = new Size(400, LINK_X);
                compositionEditorPanel.nameTextBox.Enabled = nameEnabled;
                Controls.Add(compositionEditorPanel);
                compositionEditorPanel.composition_OKLink.Click += new EventHandler(editComposition_Click);
                // KeyPreview lets the form see Return before the focused control, so Return
                // confirms from any field.
                KeyPreview = true;
                KeyDown += CompositionEditorForm_KeyDown;
            }

            void CompositionEditorForm_KeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Return)
                {
                    enterOrEditCompositionClicked();
                }
            }

            void editComposition_Click(object sender, EventArgs e)
            {
                enterOrEditCompositionClicked();
            }

            /// <summary>
            /// An empty text box shows an error and keeps the dialog open. Otherwise the form
            /// always closes, but only when formular holds entries (zero-count ones included) are
            /// composition and compositionName filled and DialogResult set to OK.
            /// </summary>
            private void enterOrEditCompositionClicked()
            {
                if (compositionEditorPanel.formulaTextBox.DocumentText == "")
                {
                    Telerik.WinControls.RadMessageBox.Show(this, "Please enter a composition!", "No composition",
                                                            System.Windows.Forms.MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Error);
                    return;
                }
                if (compositionEditorPanel.formular.Count > 0)
                {
                    composition = compositionEditorPanel.getSimpleFormula();
                    compositionName = compositionEditorPanel.nameTextBox.Text;
                    DialogResult = DialogResult.OK;
                }
                Close();
            }
            #endregion
        }

        #endregion
    }

}
