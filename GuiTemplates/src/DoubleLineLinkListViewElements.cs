/*
 * Builds Telerik tree-node and list-view elements that show two lines of text per item. The tree
 * node element classes pick their content element by overriding CreateContentElement. In the link
 * variant, the second line is underlined and coloured, shows a hand cursor on hover, and on click
 * asks its owning DoubleLineLinkTreeNodeElement to raise LinkClick. The list-view visual item lays
 * out a fixed-minimum content element beside a vertical panel of two labels, then fills those
 * labels from a DoubleLineListViewDataItem subclass each time properties synchronize.
 * DoubleLineTreeNode only stores the second-line text and the colours.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.UI;

namespace GuiTemplates {
	public class DoubleLineLinkContentElement : DoubleLinedTreeNodeContentElement {
		protected override void CreateChildElements() {
			base.CreateChildElements();
			// Builds the underline font from the first line's font, so both lines share family and
			// size.
			secondLineElement.Font = new Font(firstLineElement.Font, FontStyle.Underline);
			secondLineElement.ForeColor = Color.FromArgb(43, 152, 212);
			// Detaching before attaching keeps exactly one subscription per handler if
			// CreateChildElements runs again on this instance; otherwise one click would raise
			// LinkClick several times. Removing a handler that is not attached does nothing.
			secondLineElement.MouseEnter -= secondLineElement_MouseEnter;
			secondLineElement.MouseLeave -= secondLineElement_MouseLeave;
			secondLineElement.Click -= secondLineElement_Click;

			secondLineElement.MouseEnter += secondLineElement_MouseEnter;
			secondLineElement.MouseLeave += secondLineElement_MouseLeave;
			secondLineElement.Click += secondLineElement_Click;
		}

		/// <summary>
		/// The owning node element must be a DoubleLineLinkTreeNodeElement, which is the type that
		/// creates this content element. Any other host makes the cast throw.
		/// </summary>
		private void secondLineElement_Click(object sender, EventArgs e) {
			((DoubleLineLinkTreeNodeElement)NodeElement).OnLinkClick();
		}

		private void secondLineElement_MouseLeave(object sender, EventArgs e) {
			// The cursor belongs to the whole hosting control, so it must be reset here when the
			// pointer leaves the second line.
			secondLineElement.ElementTree.Control.Cursor = Cursors.Default;
		}

		private void secondLineElement_MouseEnter(object sender, EventArgs e) {
			secondLineElement.ElementTree.Control.Cursor = Cursors.Hand;
		}
	}

	public class DoubleLineTreeNodeElement : TreeNodeElement {

		public DoubleLineTreeNodeElement() {
		}
		protected override TreeNodeContentElement CreateContentElement() {
			return new DoubleLinedTreeNodeContentElement();
		}

		public override void Synchronize() {
			base.Synchronize();
		}
		/// <summary>
		/// Makes themes style this element as a plain TreeNodeElement, so existing theme settings
		/// apply to the subclass.
		/// </summary>
		protected override Type ThemeEffectiveType {
			get { return typeof(TreeNodeElement); }
		}
	}

	public class DoubleLineLinkTreeNodeElement : DoubleLineTreeNodeElement {
		public event EventHandler LinkClick;
		public DoubleLineLinkTreeNodeElement() {
		}
		protected override TreeNodeContentElement CreateContentElement() {
			return new DoubleLineLinkContentElement();
		}

		/// <summary>
		/// Raises LinkClick with this node element as sender; does nothing when nobody subscribed.
		/// </summary>
		public void OnLinkClick() {
			LinkClick?.Invoke(this, new EventArgs());
		}
	}

	public class DoubleLineTreeNode : RadTreeNode {
		private String line2;
		Color minorColor = Color.Gray;
		/// <summary>
		/// The second line is optional and stays null when omitted; MainColor starts as black.
		/// </summary>
		public DoubleLineTreeNode(String line1, String line2 = null) : base(line1) {
			this.line2 = line2;
			MainColor = Color.Black;
		}
		/// <summary>
		/// Alias for the node's ForeColor, so reading it returns whatever ForeColor currently
		/// holds.
		/// </summary>
		public Color MainColor {
			get { return ForeColor; }
			set { ForeColor = value; }
		}

		public Color MinorColor { get => minorColor; set => minorColor = value; }

		public DoubleLineTreeNode() {
			MainColor = Color.Black;
		}

		public String Line2 { get => line2; set => line2 = value; }
	}

	/// <summary>
	/// Subclasses supply the two strings that DoubleLineListViewVisualItem writes into its labels.
	/// </summary>
	public abstract class DoubleLineListViewDataItem : ListViewDataItem {
		public DoubleLineListViewDataItem() { }
		public DoubleLineListViewDataItem(object value) : base(value) { }
		public abstract String getFirstLine();
		public abstract String getSecondLine();
	}
	public class DoubleLineListViewVisualItem : SimpleListViewVisualItem {
		private RadLabelElement firstLineLabel;
		private RadElement secondLineLabel;

		private LightVisualElement contentElement;
		private StackLayoutPanel stackLayout;
		private StackLayoutPanel labelsPanel;
		protected override void CreateChildElements() {
			base.CreateChildElements();
			stackLayout = new StackLayoutPanel();
			stackLayout.Orientation = Orientation.Horizontal;
			stackLayout.EqualChildrenWidth = false;
			stackLayout.EqualChildrenHeight = true;
			// Mouse input on every inner element is forwarded to the parent, so the list item
			// itself still gets clicks and hovers over its labels.
			stackLayout.ShouldHandleMouseInput = false;
			stackLayout.NotifyParentOnMouseInput = true;

			contentElement = new LightVisualElement();
			contentElement.StretchHorizontally = false;
			contentElement.MinSize = new Size(25, 38);
			contentElement.ShouldHandleMouseInput = false;
			contentElement.NotifyParentOnMouseInput = true;
			stackLayout.Children.Add(contentElement);

			labelsPanel = new StackLayoutPanel();
			labelsPanel.Orientation = Orientation.Vertical;
			labelsPanel.StretchVertically = false;
			labelsPanel.ShouldHandleMouseInput = false;
			labelsPanel.Alignment = ContentAlignment.MiddleLeft;
			labelsPanel.NotifyParentOnMouseInput = true;
			labelsPanel.EqualChildrenWidth = true;
			labelsPanel.EqualChildrenHeight = true;

			firstLineLabel = new RadLabelElement();
			firstLineLabel.TextAlignment = ContentAlignment.BottomLeft;
			firstLineLabel.ShouldHandleMouseInput = false;
			firstLineLabel.NotifyParentOnMouseInput = true;
			labelsPanel.Children.Add(firstLineLabel);

			// Must run after firstLineLabel exists, because the default second-line control copies
			// firstLineLabel's font family.
			secondLineLabel = getLine2Control();
			labelsPanel.Children.Add(secondLineLabel);

			stackLayout.Children.Add(labelsPanel);

			Children.Add(stackLayout);
		}

		/// <summary>
		/// Subclasses may return any element. SynchronizeProperties sets its text only when it is a
		/// RadLabelElement; any other element is left untouched.
		/// </summary>
		protected virtual RadElement getLine2Control() {
			RadLabelElement line2 = new RadLabelElement();
			line2.Font = new Font(firstLineLabel.Font.FontFamily, 7);
			line2.ForeColor = Color.Gray;
			line2.ShouldHandleMouseInput = false;
			line2.NotifyParentOnMouseInput = true;
			line2.TextAlignment = ContentAlignment.TopLeft;
			return line2;
		}
		protected override void SynchronizeProperties() {
			base.SynchronizeProperties();

			// Clears the item's own Text so the content is shown only through the two labels.
			Text = "";
			// Data must be a DoubleLineListViewDataItem subclass; any other item type makes this
			// cast throw.
			DoubleLineListViewDataItem val = (DoubleLineListViewDataItem)(object)Data;
			firstLineLabel.Text = val.getFirstLine();
			if (secondLineLabel is RadLabelElement) {
				((RadLabelElement) secondLineLabel).Text = val.getSecondLine();
				}
		}
		protected override Type ThemeEffectiveType => typeof(SimpleListViewVisualItem);
	}
}
