/*
 * Shows two lists side by side, available options on the left and chosen ones on the right, and
 * moves items between them. Double-clicking a list or clicking an arrow link moves that list's
 * selected items to the other list. Every such move raises OnSelectionChanged once, with full
 * snapshots of both lists. setOptions loads the options, and applyFilter hides or restores options
 * by a blacklist without raising the event. The remaining methods resize or re-anchor the child
 * controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    public class MultiSelectionListBoxes : BorderlessPanel
    {
        /// <summary>
        /// selectedValues holds the texts of the right list and unselectedValues those of the left
        /// list, both taken after the move.
        /// </summary>
        public delegate void OnSelectionChangedEventHandler(object sender, ICollection<string> selectedValues, ICollection<string> unselectedValues);

        private const string DEFAULT_LABEL_LEFT = "Options:";
        private const string DEFAULT_LABEL_RIGHT = "Selections:";

        /// <summary>
        /// Backing field for the custom OnSelectionChanged accessors.
        /// </summary>
        private OnSelectionChangedEventHandler onSelectionChanged;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private RadListControl lbOptions;
        private LinkLabelTemplate buttonUnselect;
        private LinkLabelTemplate buttonSelect;
        private RadListControl lbSelections;
        private RadLabel labelOptions;
        private RadLabel labelSelections;
        /// <summary>
        /// The full option source that applyFilter walks. It starts empty, so applyFilter does
        /// nothing before setOptions.
        /// </summary>
        IEnumerable<string> options = new List<string>();
        List<string> blackListFilter = new List<string>();

        /// <summary>
        /// InitializeComponent must run before initEventHandlers, which attaches handlers to the
        /// controls it creates. Null label texts fall back to the defaults.
        /// </summary>
        public MultiSelectionListBoxes(string labelLeftText = DEFAULT_LABEL_LEFT, string labelRightText = DEFAULT_LABEL_RIGHT)
        {
            InitializeComponent();
            initEventHandlers();

            if(labelLeftText == null)
            {
                labelLeftText = DEFAULT_LABEL_LEFT;
            }
             
            if( labelRightText == null )
            {
                labelRightText = DEFAULT_LABEL_RIGHT;
            }

            this.labelOptions.Text = labelLeftText;
            this.labelSelections.Text = labelRightText;
        }

        /// <summary>
        /// Affects only the right list. The left list keeps the SortStyle.None set in
        /// InitializeComponent.
        /// </summary>
        public Telerik.WinControls.Enumerations.SortStyle SelectionSortStyle
        {
            get { return lbSelections.SortStyle; }
            set { lbSelections.SortStyle = value; }
        }

        public MultiSelectionListBoxes(List<string> displayOptions, string labelLeftText = DEFAULT_LABEL_LEFT, string labelRightText = DEFAULT_LABEL_RIGHT) : this(labelLeftText, labelRightText)
        {
            setOptions(displayOptions);
        }

        /// <summary>
        /// Null is ignored and leaves both lists as they are. Any other value empties both lists,
        /// dropping earlier selections, and lists every option on the left. The stored blacklist is
        /// not applied here, and no event is raised.
        /// </summary>
        public void setOptions(IEnumerable<string> displayOptions)
        {
            if( displayOptions != null )
            {
                lbOptions.Items.Clear();
                lbSelections.Items.Clear();

                // The caller's collection is stored by reference, so applyFilter later sees its
                // current contents.
                this.options = displayOptions;
                this.lbOptions.Items.AddRange(this.options);
            }
        }

        /// <summary>
        /// A null filter clears the blacklist. Example: with options A, B, C and filter {B}, B is
        /// removed from whichever list holds it. A later call with no filter appends B to the end
        /// of the left list.
        /// </summary>
        public void applyFilter(ICollection<string> blackListFilter)
        {
            if( blackListFilter == null )
            {
                this.blackListFilter = new List<string>();
            }
            else
            {
                this.blackListFilter = new List<string>(blackListFilter);
            }

            // htein and selected record whether opt is currently in the left and the right list.
            bool htein, selected;
            foreach(string opt in this.options)
            {
                htein = this.lbOptions.Items.Contains(opt);
                selected = this.lbSelections.Items.Contains(opt);
                // if the option is not black listed and not currently present in either lb -> add to options lb
                if( !this.blackListFilter.Contains(opt) && !htein && !selected )
                {
                    this.lbOptions.Items.Add(opt);
                }

                // if it is already present and should be black listed -> remove from either selections or options
                else if( this.blackListFilter.Contains(opt) )
                {
                    // remove from lbOptions
                    if( htein )
                    {
                        // Items are removed by the index FindStringExact returns for the text, so
                        // the first exact text match is the one removed.
                        this.lbOptions.Items.RemoveAt(this.lbOptions.FindStringExact(opt));
                    }

                    // remove from lb selctions as well
                    if( selected)
                    {
                        this.lbSelections.Items.RemoveAt(this.lbSelections.FindStringExact(opt));
                    }
                }
            }
        }

        ~MultiSelectionListBoxes()
        {
            lbOptions.MouseDoubleClick -= lbOptions_MouseDoubleClick;
            lbSelections.MouseDoubleClick -= lbSelections_MouseDoubleClick;
            buttonSelect.Click -= buttonSelect_Clicked;
            buttonUnselect.Click -= buttonUnselect_Clicked;
        }

        private void initEventHandlers()
        {
            lbOptions.MouseDoubleClick += lbOptions_MouseDoubleClick;
            lbSelections.MouseDoubleClick += lbSelections_MouseDoubleClick;
            buttonSelect.Click += buttonSelect_Clicked;
            buttonUnselect.Click += buttonUnselect_Clicked;
        }

        /// <summary>
        /// The sender checks keep each handler acting only for the control it was attached to.
        /// </summary>
        private void lbSelections_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if( sender == lbSelections )
            {
                this.moveSelectedItemsFromTo(this.lbSelections, this.lbOptions);
            }
        }

        private void lbOptions_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (sender == lbOptions)
            {
                this.moveSelectedItemsFromTo(this.lbOptions, this.lbSelections);
            }
        }

        private void buttonSelect_Clicked(object sender, EventArgs e)
        {
            if( sender == buttonSelect )
            {
                this.moveSelectedItemsFromTo(this.lbOptions, this.lbSelections);
            }
        }

        private void buttonUnselect_Clicked(object sender, EventArgs e)
        {
            if (sender == buttonUnselect)
            {
                this.moveSelectedItemsFromTo(this.lbSelections, this.lbOptions);
            }
        }

        /// <summary>
        /// First moves everything in the right list back to the left, which raises the event if the
        /// right list was non-empty. It then selects each named left item and moves them across,
        /// which raises the event again. Names not found are skipped, and a null or empty list just
        /// empties the selections.
        /// </summary>
        public void setSelectedOptions( List<string> list )
        {
            this.lbSelections.SelectAll();
            this.moveSelectedItemsFromTo(lbSelections, lbOptions);

            if (list != null && list.Count > 0)
            {
                RadListDataItem item;
                foreach (string s in list)
                {
                    item = this.lbOptions.FindItemExact(s, true);
                    if( item != null )
                    {
                        item.Selected = true;
                    }
                }

                this.moveSelectedItemsFromTo(this.lbOptions, this.lbSelections);
            }
        }

        public void addSelectedOption(string option)
        {
            // Resets the left selection before selecting the match, so earlier user selections do
            // not travel with it.
            this.lbOptions.SelectedItem = null;
            RadListDataItem itm = this.lbOptions.FindItemExact(option, true);

            if( itm != null)
            {
                itm.Selected = true;
            }
            this.moveSelectedItemsFromTo(this.lbOptions, this.lbSelections);
        }

        /// <summary>
        /// Returns a new list each call, in the right list's current item order.
        /// </summary>
        public List<string> getSelectedOptions()
        {
            List<string> ret = new List<string>();

            if( this.lbSelections.Items.Count > 0)
            {
                foreach(RadListDataItem item in this.lbSelections.Items)
                {
                    ret.Add(item.Text);
                }
            }

            return ret;
        }

        public List<string> getUnSelectedOptions()
        {
            List<string> ret = new List<string>();

            if (this.lbOptions.Items.Count > 0)
            {
                foreach (RadListDataItem item in this.lbOptions.Items)
                {
                    ret.Add(item.Text);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns without raising the event when the source is empty or has no selection. Moved
        /// items are appended to the destination.
        /// </summary>
        private void moveSelectedItemsFromTo(RadListControl from, RadListControl to)
        {
            if (from.Items.Count == 0 )
            {
                return;
            }

            if ( from.SelectedItems == null || from.SelectedItems.Count == 0 )
            {
                return;
            }

            // Copies the selection first, because moving the items to the other list changes the
            // source's SelectedItems while it is being enumerated.
            List<RadListDataItem> selected = new List<RadListDataItem>();
            foreach(RadListDataItem item in from.SelectedItems)
            {
                selected.Add(item);
            }

            foreach(RadListDataItem item in selected)
            {
                from.Items.Remove(item);
            }

            to.Items.AddRange(selected);

            // The event fires once per move, after all items are moved, not once per item.
            if( this.onSelectionChanged != null && selected.Count > 0)
            {
                this.onSelectionChanged(this, this.getSelectedOptions(), this.getUnSelectedOptions());
            }
        }

        public event OnSelectionChangedEventHandler OnSelectionChanged
        {
            add { this.onSelectionChanged += value; }
            remove { this.onSelectionChanged -= value; }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.lbOptions = new RadListControl();
            this.buttonUnselect = new LinkLabelTemplate();
            this.buttonSelect = new LinkLabelTemplate();
            this.lbSelections = new RadListControl();
            this.labelOptions = new RadLabel();
            this.labelSelections = new RadLabel();

            //--

            ((System.ComponentModel.ISupportInitialize)(this.lbOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbSelections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelSelections)).BeginInit();
            this.SuspendLayout();

            //--

            // 
            // lbOptions
            // 
            this.lbOptions.Location = new System.Drawing.Point(0, 20);
            this.lbOptions.Name = "lbOptions";
            this.lbOptions.Size = new System.Drawing.Size(120, 110);
            this.lbOptions.TabIndex = 0;
            this.lbOptions.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbOptions.SortStyle = SortStyle.None;

            //
            // lbSelections
            // 
            this.lbSelections.Location = new System.Drawing.Point(150, 20);
            this.lbSelections.Name = "lbSelections";
            this.lbSelections.Size = new System.Drawing.Size(120, 110);
            this.lbSelections.TabIndex = 2;
            this.lbSelections.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbSelections.SortStyle = SortStyle.None;
           
            // 
            // buttonUnselect
            // 
            this.buttonUnselect.Location = new System.Drawing.Point(135, 112);
            this.buttonUnselect.Name = "buttonUnselect";
            this.buttonUnselect.TabIndex = 3;
            this.buttonUnselect.TabStop = true;
            this.buttonUnselect.Text = "←";
            this.buttonUnselect.UseCompatibleTextRendering = true;
            this.buttonUnselect.Size = new System.Drawing.Size(30, 30);
            this.buttonUnselect.DisabledLinkColor = System.Drawing.Color.LightGray;
            this.buttonUnselect.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;

            // 
            // buttonSelect
            // 
            this.buttonSelect.Location = new System.Drawing.Point(125, 25);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.TabIndex = 1;
            this.buttonSelect.TabStop = true;
            this.buttonSelect.Text = "→";
            this.buttonSelect.UseCompatibleTextRendering = true;
            this.buttonSelect.Size = new System.Drawing.Size(30, 30);
            this.buttonSelect.DisabledLinkColor = System.Drawing.Color.Gray;
            this.buttonSelect.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            
            // 
            // labelOptions
            // 
            this.labelOptions.Location = new System.Drawing.Point(0, 0);
            this.labelOptions.Name = "labelOptions";
            this.labelOptions.Size = new System.Drawing.Size(48, 18);
            this.labelOptions.Text = DEFAULT_LABEL_LEFT;

            //
            // labelSelections
            // 
            this.labelSelections.Location = new System.Drawing.Point(150, 0);
            this.labelSelections.Name = "labelSelections";
            this.labelSelections.Size = new System.Drawing.Size(59, 18);
            this.labelSelections.Text = DEFAULT_LABEL_RIGHT;

            //--

            this.Controls.Add(this.lbSelections);
            this.Controls.Add(this.labelSelections);
            this.Controls.Add(this.labelOptions);
            this.Controls.Add(this.buttonUnselect);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.lbOptions);
            this.Name = "MultiSelectionListBoxes";
            this.Size = new System.Drawing.Size(270, 130);

            //--

            ((System.ComponentModel.ISupportInitialize)(this.lbOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbSelections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelSelections)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Example: going from height 110 to 150 gives a delta of 40. The panel grows by 40, both
        /// lists become 150 tall, and the lower arrow moves from Y 112 to 152 to keep its place
        /// near the list bottoms. A negative delta shrinks everything by the same rule.
        /// </summary>
        public void setListBoxHeight( int newHeight )
        {
            var oldHeight = this.lbOptions.Height;
            var delta = newHeight - oldHeight;

            this.Height += delta;
            this.buttonUnselect.Location = new Point(this.buttonUnselect.Location.X, this.buttonUnselect.Location.Y + delta);
            this.lbOptions.Size = new Size(this.lbOptions.Width, this.lbOptions.Height + delta );
            this.lbSelections.Size = new Size(this.lbSelections.Width, this.lbSelections.Height + delta);
        }

        /// <summary>
        /// Example: going from width 120 to 200 gives a delta of 80. The right list and its label
        /// move to X 230, the arrows to X 205 and 210, and the panel width grows by 160, e.g. 270
        /// to 430, one delta per list.
        /// </summary>
        public void setListBoxWidth(int newWidth)
        {
            var oldWidth = this.lbOptions.Width;
            var delta = newWidth - oldWidth;
            var pOLoc = this.lbOptions.Location;

            // Set new widths
            this.lbSelections.Width = newWidth;
            this.lbOptions.Width = newWidth;

            // Reset locations
            
            this.lbOptions.Location = pOLoc;
            this.lbSelections.Location = new Point(pOLoc.X + newWidth + 30, this.lbOptions.Location.Y);

            this.labelOptions.Location = new Point(0, 0);
            this.labelSelections.Location = new Point(pOLoc.X + newWidth + 30, this.labelSelections.Location.Y);

            this.buttonSelect.Location = new Point(pOLoc.X + newWidth + 5, this.buttonSelect.Location.Y);
            this.buttonUnselect.Location = new Point(pOLoc.X + newWidth + 10, this.buttonUnselect.Location.Y);

            // The panel is resized last. With anchors from setAnchors in place, this resize also
            // moves or stretches the anchored children beyond the values set above.
            this.Width += 2 * delta;
        }

        /// <summary>
        /// With these anchors both lists stretch with the panel in both directions. The lower arrow
        /// follows the bottom edge and the upper arrow the top edge.
        /// </summary>
        public void setAnchors()
        {
            this.lbOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonUnselect.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonSelect.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbSelections.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Left;
            this.labelSelections.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
        }

        /// <summary>
        /// Removing the anchors leaves every child in place when the panel is resized, for example
        /// by setListBoxHeight or setListBoxWidth.
        /// </summary>
        public void dropAnchors()
        {
            this.lbOptions.Anchor = AnchorStyles.None;
            this.lbSelections.Anchor = AnchorStyles.None;
            this.buttonUnselect.Anchor = AnchorStyles.None;
            this.buttonSelect.Anchor = AnchorStyles.None;
            this.labelSelections.Anchor = AnchorStyles.None;
        }
    }
}
