/*
 * Telerik tree node visuals that show a node's text on a first line and a second, smaller gray
 * line beneath it. A horizontal variant puts the two labels side by side in fixed-width columns.
 * Synchronize copies the RadTreeNode's text, tooltip and colours into the labels. It shows the
 * second line only when the node is a DoubleLineTreeNode with a non-empty Line2, and sets the row
 * height to match. DoubleLineHorizontalTreeNodeElement is the node element that plugs the
 * horizontal content in; both layouts share the inherited Synchronize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// Double lined TreeNodes appear as such: 
    /// +--------------------+   
    /// | Default Text       |
    /// | Secondary info     |   
    /// +--------------------+   
    /// </summary>
    public class DoubleLinedTreeNodeContentElement : TreeNodeContentElement
    {
        /// <summary>
        /// Created in CreateChildElements and read by Synchronize, so a subclass that overrides
        /// CreateChildElements must assign all three fields.
        /// </summary>
        protected StackLayoutElement nodeContentContainer;
        protected RadLabelElement firstLineElement;
        protected RadLabelElement secondLineElement;

        /// <summary>
        /// Reporting the base type makes themes style this element as an ordinary tree node content
        /// element.
        /// </summary>
        protected override Type ThemeEffectiveType
        {
            get
            {
                return typeof(TreeNodeContentElement);
            }
        }

        protected override void InitializeFields()
        {
            base.InitializeFields();
            DrawBorder = true;
            NumberOfColors = 2;
            this.Margin = new Padding(5, 1, 1, 1);
            Shape = new RoundRectShape(0);
            StretchHorizontally = true;
        }

        protected override void CreateChildElements()
        {
            // Clearing removes the default children, so only the two-label stack is drawn.
            this.Children.Clear();
            this.nodeContentContainer = new StackLayoutElement();
            this.nodeContentContainer.Orientation = Orientation.Vertical;
            this.nodeContentContainer.StretchHorizontally = true;
            this.nodeContentContainer.StretchVertically = false;
            this.firstLineElement = new RadLabelElement();
            // The label ignores mouse input and passes it to its parent, so clicks on the text
            // still select or expand the node.
            this.firstLineElement.ShouldHandleMouseInput = false;
            this.firstLineElement.NotifyParentOnMouseInput = true;
            this.firstLineElement.StretchVertically = false;
            this.firstLineElement.TextAlignment = ContentAlignment.MiddleLeft;
            this.firstLineElement.TextWrap = false;
            this.nodeContentContainer.Children.Add(this.firstLineElement);
            this.secondLineElement = new RadLabelElement();
            this.secondLineElement.StretchVertically = false;
            // A 7-point font in the first line's font family, drawn in gray, marks the second line
            // as secondary information.
            this.secondLineElement.Font = new Font(this.firstLineElement.Font.FontFamily, 7);
            this.secondLineElement.ForeColor = System.Drawing.Color.Gray;
            this.secondLineElement.TextAlignment = ContentAlignment.MiddleLeft;
            this.secondLineElement.TextWrap = false;
            this.nodeContentContainer.NotifyParentOnMouseInput = true;
            this.nodeContentContainer.Children.Add(this.secondLineElement);
            this.Children.Add(this.nodeContentContainer);
        }

        public RadLabelElement FirstLineElement => firstLineElement;

        public RadLabelElement SecondLineElement => secondLineElement;

        public override void Synchronize()
        {
            DrawFill = false;
            // The content element's own text is blanked so that the node text appears only in the
            // first label and is not drawn a second time.
            if (!string.IsNullOrEmpty(this.Text) || !string.IsNullOrEmpty(this.nodeContentContainer.Text))
            {
                this.Text = "";
                this.nodeContentContainer.Text = "";
            }
            TreeNodeElement elem = NodeElement;
            RadTreeNode dataItem = elem.Data;
            this.nodeContentContainer.ToolTipText = dataItem.ToolTipText;
            this.firstLineElement.ToolTipText = dataItem.ToolTipText;
            this.secondLineElement.ToolTipText = dataItem.ToolTipText;
            this.firstLineElement.Text = dataItem.Text;
            // The second line shows only when both conditions hold. A plain RadTreeNode, or a
            // DoubleLineTreeNode whose Line2 is null or empty, takes the single-line branch.
            if (dataItem is DoubleLineTreeNode && !string.IsNullOrEmpty(((DoubleLineTreeNode)dataItem).Line2))
            {
                // The first line takes the node's ForeColor only in this branch; the single-line
                // branch leaves its colour as it is.
                this.firstLineElement.ForeColor = dataItem.ForeColor;
                DoubleLineTreeNode dataCast = (DoubleLineTreeNode)dataItem;
                this.secondLineElement.Text = dataCast.Line2;
                this.secondLineElement.ForeColor = dataCast.MinorColor;
                secondLineElement.Visibility = ElementVisibility.Visible;

                // A two-line row is fixed at 35 pixels. The height is assigned only when it
                // differs, so repeated synchronizing does not set it again on each pass.
                if (dataItem.ItemHeight != 35)
                {
                    dataItem.ItemHeight = 35;
                }
            }
            else
            {
                if (dataItem.ItemHeight != -1)
                {
                    // Single-line rows go back to an ItemHeight of -1, which undoes the 35-pixel
                    // height if the node earlier had a second line.
                    dataItem.ItemHeight = -1;
                }
                secondLineElement.Visibility = ElementVisibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Same fields and Synchronize as the vertical element, but the stack is horizontal and does
    /// not stretch, so the two texts sit side by side.
    /// </summary>
    public class DoubleLinedHorizonalTreeNodeContentElement : DoubleLinedTreeNodeContentElement
    {
        protected override void CreateChildElements()
        {
            this.Children.Clear();
            this.nodeContentContainer = new StackLayoutElement();
            this.nodeContentContainer.Orientation = Orientation.Horizontal;
            this.nodeContentContainer.StretchHorizontally = false;
            this.nodeContentContainer.StretchVertically = false;
            this.firstLineElement = new RadLabelElement();
            // A minimum width of 300 on each label lines the second column up across rows whatever
            // the first text's length.
            this.firstLineElement.MinSize = new Size(300, this.firstLineElement.MinSize.Height);
            this.firstLineElement.ShouldHandleMouseInput = false;
            this.firstLineElement.NotifyParentOnMouseInput = false;
            this.firstLineElement.StretchVertically = false;
            this.firstLineElement.TextAlignment = ContentAlignment.MiddleLeft;
            this.firstLineElement.TextWrap = false;
            this.nodeContentContainer.Children.Add(this.firstLineElement);
            // No font or colour is set here; Synchronize later applies the node's MinorColor to
            // this label.
            this.secondLineElement = new RadLabelElement();
            this.secondLineElement.MinSize = new Size(300, this.secondLineElement.MinSize.Height);
            this.secondLineElement.StretchVertically = false;
            this.secondLineElement.TextAlignment = ContentAlignment.MiddleLeft;
            this.secondLineElement.TextWrap = false;
            this.nodeContentContainer.Children.Add(this.secondLineElement);
            this.Children.Add(this.nodeContentContainer);
        }
    }

    public class DoubleLineHorizontalTreeNodeElement : TreeNodeElement
    {
        protected override TreeNodeContentElement CreateContentElement()
        {
            // Each node element built by the tree gets the horizontal two-label content.
            return new DoubleLinedHorizonalTreeNodeContentElement();
        }

        public override void Synchronize()
        {
            base.Synchronize();
        }

        protected override Type ThemeEffectiveType
        {
            get
            {
                // Styled by themes as a plain TreeNodeElement.
                return typeof(TreeNodeElement);
            }
        }
    }
}
