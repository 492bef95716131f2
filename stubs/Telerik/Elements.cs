// Stand-in for Telerik UI for WinForms, written from the project's callers: the element tree that
// sits behind each control. Elements are plain objects holding the values the callers set; a
// change asks the hosting System.Windows.Forms control to repaint, and the controls read their
// border, fill and text settings from these objects when they paint.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;

namespace Telerik.WinControls
{
    /// <summary>
    /// Links an element tree to the control that hosts it.
    /// </summary>
    public class RadElementTree
    {
        internal RadElementTree(Control control, RootRadElement root)
        {
            Control = control;
            RootElement = root;
        }

        public Control Control { get; private set; }

        internal RootRadElement RootElement { get; private set; }
    }

    /// <summary>
    /// The children of an element; adding a child makes this element its parent.
    /// </summary>
    public class RadElementCollection : Collection<RadElement>
    {
        private readonly RadElement owner;

        internal RadElementCollection(RadElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, RadElement item)
        {
            base.InsertItem(index, item);
            item.SetParent(owner);
            owner.Invalidate();
        }

        protected override void SetItem(int index, RadElement item)
        {
            this[index].SetParent(null);
            base.SetItem(index, item);
            item.SetParent(owner);
            owner.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            this[index].SetParent(null);
            base.RemoveItem(index);
            owner.Invalidate();
        }

        protected override void ClearItems()
        {
            foreach (RadElement element in this)
            {
                element.SetParent(null);
            }
            base.ClearItems();
            owner.Invalidate();
        }
    }

    /// <summary>
    /// Base of every element: a node of the element tree with the layout and text values the
    /// callers set. Construction runs InitializeFields and then CreateChildElements, so subclasses
    /// build their children there.
    /// </summary>
    public class RadElement
    {
        private readonly RadElementCollection children;
        private RadElement parent;
        private string text = "";
        private ElementVisibility visibility = ElementVisibility.Visible;
        private Padding padding = Padding.Empty;
        private Padding margin = Padding.Empty;
        private Size minSize = Size.Empty;
        private Size size = Size.Empty;
        private bool enabled = true;
        private string toolTipText;
        internal RadElementTree ownTree;
        internal Dock dock = Dock.Left;

        public RadElement()
        {
            children = new RadElementCollection(this);
            StretchHorizontally = true;
            StretchVertically = true;
            ShouldHandleMouseInput = true;
            AutoSize = true;
            InitializeFields();
            CreateChildElements();
        }

        protected virtual void InitializeFields()
        {
        }

        protected virtual void CreateChildElements()
        {
        }

        /// <summary>
        /// Called by the hosting control once the element is part of a shown tree.
        /// </summary>
        protected virtual void OnLoaded()
        {
        }

        protected virtual Type ThemeEffectiveType
        {
            get { return GetType(); }
        }

        public RadElementCollection Children
        {
            get { return children; }
        }

        internal RadElement Parent
        {
            get { return parent; }
        }

        public RadElementTree ElementTree
        {
            get
            {
                for (RadElement e = this; e != null; e = e.parent)
                {
                    if (e.ownTree != null)
                    {
                        return e.ownTree;
                    }
                }
                return null;
            }
        }

        public RadElement GetChildAt(int index)
        {
            return children[index];
        }

        public List<RadElement> GetChildrenByType(Type type)
        {
            List<RadElement> found = new List<RadElement>();
            CollectByType(type, found);
            return found;
        }

        private void CollectByType(Type type, List<RadElement> found)
        {
            foreach (RadElement child in children)
            {
                if (type.IsInstanceOfType(child))
                {
                    found.Add(child);
                }
                child.CollectByType(type, found);
            }
        }

        public virtual string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Invalidate();
            }
        }

        public ElementVisibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                Invalidate();
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                Invalidate();
            }
        }

        public Padding Padding
        {
            get { return padding; }
            set
            {
                padding = value;
                Invalidate();
            }
        }

        public Padding Margin
        {
            get { return margin; }
            set
            {
                margin = value;
                Invalidate();
            }
        }

        public virtual Size MinSize
        {
            get { return minSize; }
            set
            {
                minSize = value;
                Invalidate();
            }
        }

        public Size Size
        {
            get { return size; }
            set
            {
                size = value;
                Invalidate();
            }
        }

        public bool AutoSize { get; set; }

        public ContentAlignment Alignment { get; set; }

        public bool StretchHorizontally { get; set; }

        public bool StretchVertically { get; set; }

        public bool ShouldHandleMouseInput { get; set; }

        public bool NotifyParentOnMouseInput { get; set; }

        public bool CaptureOnMouseDown { get; set; }

        public object Tag { get; set; }

        public string Name { get; set; }

        public string ToolTipText
        {
            get { return toolTipText; }
            set
            {
                toolTipText = value;
                RadElementTree t = ElementTree;
                if (t != null && t.Control is RadControl)
                {
                    ((RadControl)t.Control).UpdateToolTip();
                }
            }
        }

        public event EventHandler Click;

        public event EventHandler MouseEnter;

        public event EventHandler MouseLeave;

        public event MouseEventHandler MouseDown;

        internal void SetParent(RadElement newParent)
        {
            parent = newParent;
            if (newParent != null && newParent.ElementTree != null)
            {
                NotifyLoaded();
            }
        }

        internal void NotifyLoaded()
        {
            OnLoaded();
            foreach (RadElement child in new List<RadElement>(children))
            {
                child.NotifyLoaded();
            }
        }

        /// <summary>
        /// Asks the hosting control, if any, to repaint.
        /// </summary>
        internal void Invalidate()
        {
            OnChanged();
            RadElementTree t = ElementTree;
            if (t != null && t.Control != null && !t.Control.IsDisposed)
            {
                RadControl control = t.Control as RadControl;
                if (control != null)
                {
                    control.ElementChanged();
                }
                else
                {
                    t.Control.Invalidate();
                }
            }
        }

        /// <summary>
        /// Called after a property of this element changed.
        /// </summary>
        internal virtual void OnChanged()
        {
        }

        internal virtual void RaiseClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
            if (NotifyParentOnMouseInput && parent != null)
            {
                parent.RaiseClick(e);
            }
        }

        internal void RaiseMouseEnter(EventArgs e)
        {
            if (MouseEnter != null)
            {
                MouseEnter(this, e);
            }
        }

        internal void RaiseMouseLeave(EventArgs e)
        {
            if (MouseLeave != null)
            {
                MouseLeave(this, e);
            }
        }

        internal void RaiseMouseDown(MouseEventArgs e)
        {
            if (MouseDown != null)
            {
                MouseDown(this, e);
            }
        }

        internal bool IsShown
        {
            get { return visibility == ElementVisibility.Visible; }
        }
    }

    /// <summary>
    /// An element with colours and a font; a null font falls back to the parent's, then to the
    /// hosting control's.
    /// </summary>
    public class VisualElement : RadElement
    {
        private Font font;
        private Color foreColor = Color.Empty;
        private Color backColor = Color.Empty;

        public Font Font
        {
            get
            {
                if (font != null)
                {
                    return font;
                }
                for (RadElement e = Parent; e != null; e = e.Parent)
                {
                    VisualElement v = e as VisualElement;
                    if (v != null && v.font != null)
                    {
                        return v.font;
                    }
                }
                RadElementTree t = ElementTree;
                return t != null && t.Control != null ? t.Control.Font : Control.DefaultFont;
            }
            set
            {
                font = value;
                Invalidate();
            }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;
                Invalidate();
            }
        }

        public virtual Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                Invalidate();
            }
        }

        public SmoothingMode SmoothingMode { get; set; }

        internal bool HasFont
        {
            get { return font != null; }
        }
    }

    /// <summary>
    /// A visual element that draws its own fill, border, text and image.
    /// </summary>
    public class LightVisualElement : VisualElement
    {
        private ContentAlignment textAlignment = ContentAlignment.MiddleLeft;
        private bool drawBorder;
        private bool drawFill = true;
        private int numberOfColors = 1;
        private bool textWrap = true;
        private Color borderColor = Color.Empty;
        private float borderWidth = 1f;
        private BorderBoxStyle borderBoxStyle;
        private readonly float[] borderWidths = { 1f, 1f, 1f, 1f };
        private readonly Color[] borderColors = { Color.Empty, Color.Empty, Color.Empty, Color.Empty };

        public bool DrawBorder
        {
            get { return drawBorder; }
            set
            {
                drawBorder = value;
                Invalidate();
            }
        }

        public bool DrawFill
        {
            get { return drawFill; }
            set { drawFill = value; }
        }

        public int NumberOfColors
        {
            get { return numberOfColors; }
            set { numberOfColors = value; }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                Invalidate();
            }
        }

        public float BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
                Invalidate();
            }
        }

        public BorderBoxStyle BorderBoxStyle
        {
            get { return borderBoxStyle; }
            set
            {
                borderBoxStyle = value;
                Invalidate();
            }
        }

        public float BorderLeftWidth
        {
            get { return borderWidths[0]; }
            set { SetWidth(0, value); }
        }

        public float BorderTopWidth
        {
            get { return borderWidths[1]; }
            set { SetWidth(1, value); }
        }

        public float BorderRightWidth
        {
            get { return borderWidths[2]; }
            set { SetWidth(2, value); }
        }

        public float BorderBottomWidth
        {
            get { return borderWidths[3]; }
            set { SetWidth(3, value); }
        }

        public Color BorderLeftColor
        {
            get { return borderColors[0]; }
            set { SetColor(0, value); }
        }

        public Color BorderTopColor
        {
            get { return borderColors[1]; }
            set { SetColor(1, value); }
        }

        public Color BorderRightColor
        {
            get { return borderColors[2]; }
            set { SetColor(2, value); }
        }

        public Color BorderBottomColor
        {
            get { return borderColors[3]; }
            set { SetColor(3, value); }
        }

        private void SetWidth(int side, float value)
        {
            borderWidths[side] = value;
            Invalidate();
        }

        private void SetColor(int side, Color value)
        {
            borderColors[side] = value;
            Invalidate();
        }

        public GradientStyles GradientStyle { get; set; }

        public RoundRectShape Shape { get; set; }

        public ContentAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                textAlignment = value;
                Invalidate();
            }
        }

        public bool TextWrap
        {
            get { return textWrap; }
            set
            {
                textWrap = value;
                Invalidate();
            }
        }

        internal Image Image { get; set; }
    }

    /// <summary>
    /// The root of a control's element tree; MinSize is the control's minimum size.
    /// </summary>
    public class RootRadElement : RadElement
    {
        private readonly Control control;

        internal RootRadElement()
        {
        }

        internal RootRadElement(Control control)
        {
            this.control = control;
            ownTree = new RadElementTree(control, this);
        }

        public Rectangle ControlBounds { get; set; }

        public override Size MinSize
        {
            get { return base.MinSize; }
            set
            {
                base.MinSize = value;
                if (control != null)
                {
                    control.MinimumSize = value;
                }
            }
        }

        public bool ApplyShapeToControl { get; set; }

        public string AccessibleName { get; set; }

        public string AccessibleDescription { get; set; }
    }

    /// <summary>
    /// An element that can be clicked like a button or menu entry.
    /// </summary>
    public class RadItem : VisualElement
    {
        public void PerformClick()
        {
            OnPerformClick();
        }

        internal virtual void OnPerformClick()
        {
            RaiseClick(EventArgs.Empty);
        }
    }

    public class RoundRectShape
    {
        public RoundRectShape(int radius)
        {
            Radius = radius;
        }

        internal int Radius { get; private set; }
    }

    /// <summary>
    /// Paints an element subtree into a rectangle: text with the element's font and colour, and
    /// the children of layout panels side by side or stacked.
    /// </summary>
    internal static class ElementPainter
    {
        /// <summary>
        /// Layout here is only approximate: Padding, Margin, Alignment, Size, AutoSize and the
        /// Stretch flags are never read. Text is drawn straight into bounds, and the children split
        /// what is left. Telerik measures and arranges every element with these values before
        /// painting it.
        /// </summary>
        public static void Paint(RadElement element, Graphics g, Rectangle bounds, Color defaultColor)
        {
            if (element == null || !element.IsShown || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            VisualElement visual = element as VisualElement;
            Color color = visual != null && !visual.ForeColor.IsEmpty ? visual.ForeColor : defaultColor;
            if (!string.IsNullOrEmpty(element.Text))
            {
                Font font = visual != null ? visual.Font : Control.DefaultFont;
                LightVisualElement light = element as LightVisualElement;
                ContentAlignment align = light != null ? light.TextAlignment : ContentAlignment.MiddleLeft;
                TextRenderer.DrawText(g, element.Text, font, bounds, color, TextFlags(align, light == null || light.TextWrap));
            }
            List<RadElement> shown = new List<RadElement>();
            foreach (RadElement child in element.Children)
            {
                if (child.IsShown)
                {
                    shown.Add(child);
                }
            }
            if (shown.Count == 0)
            {
                return;
            }
            // Only StackLayoutPanel and StackLayoutElement can choose a column, and any other
            // element that is not a layout panel also stacks its children in equal rows. Telerik's
            // default element layout instead gives every child the whole area of its parent, so
            // the children overlap.
            bool vertical = (element is StackLayoutPanel && ((StackLayoutPanel)element).Orientation == Orientation.Vertical)
                || (element is StackLayoutElement && ((StackLayoutElement)element).Orientation == Orientation.Vertical)
                || !(element is StackLayoutPanel || element is StackLayoutElement || element is DockLayoutPanel);
            if (vertical)
            {
                int h = bounds.Height / shown.Count;
                for (int i = 0; i < shown.Count; i++)
                {
                    Paint(shown[i], g, new Rectangle(bounds.X, bounds.Y + i * h, bounds.Width, h), color);
                }
                return;
            }
            int x = bounds.X;
            for (int i = 0; i < shown.Count; i++)
            {
                // Each child but the last gets its measured or minimum width, and the last one
                // takes the rest. For example, in a 200-pixel row the widths 50 and 70 leave 80
                // for a third child. EqualChildrenWidth and StretchHorizontally play no part,
                // unlike in Telerik.
                int w = i == shown.Count - 1 ? bounds.Right - x : Math.Max(shown[i].MinSize.Width, Measure(shown[i]).Width);
                Paint(shown[i], g, new Rectangle(x, bounds.Y, Math.Min(w, bounds.Right - x), bounds.Height), color);
                x += w;
            }
        }

        public static Size Measure(RadElement element)
        {
            VisualElement visual = element as VisualElement;
            Size s = Size.Empty;
            if (!string.IsNullOrEmpty(element.Text))
            {
                s = TextRenderer.MeasureText(element.Text, visual != null ? visual.Font : Control.DefaultFont);
            }
            foreach (RadElement child in element.Children)
            {
                if (child.IsShown)
                {
                    Size c = Measure(child);
                    s = new Size(s.Width + c.Width, Math.Max(s.Height, c.Height));
                }
            }
            return s;
        }

        public static TextFormatFlags TextFlags(ContentAlignment align, bool wrap)
        {
            TextFormatFlags flags = wrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            switch (align)
            {
                case ContentAlignment.TopLeft: return flags | TextFormatFlags.Top | TextFormatFlags.Left;
                case ContentAlignment.TopCenter: return flags | TextFormatFlags.Top | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.TopRight: return flags | TextFormatFlags.Top | TextFormatFlags.Right;
                case ContentAlignment.MiddleCenter: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.MiddleRight: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Right;
                case ContentAlignment.BottomLeft: return flags | TextFormatFlags.Bottom | TextFormatFlags.Left;
                case ContentAlignment.BottomCenter: return flags | TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.BottomRight: return flags | TextFormatFlags.Bottom | TextFormatFlags.Right;
                default: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Left;
            }
        }
    }
}

namespace Telerik.WinControls.Primitives
{
    /// <summary>
    /// The border of an element: one width and colour, or one per side with FourBorders.
    /// </summary>
    public class BorderPrimitive : VisualElement
    {
        private float width = 1f;

        internal BorderPrimitive()
        {
            ForeColor = Color.FromArgb(156, 170, 186);
            LeftWidth = TopWidth = RightWidth = BottomWidth = 1f;
        }

        public float Width
        {
            get { return width; }
            set
            {
                width = value;
                Invalidate();
            }
        }

        public BorderBoxStyle BoxStyle { get; set; }

        public float LeftWidth { get; set; }

        public float TopWidth { get; set; }

        public float RightWidth { get; set; }

        public float BottomWidth { get; set; }

        public Color LeftColor { get; set; }

        public Color TopColor { get; set; }

        public Color RightColor { get; set; }

        public Color BottomColor { get; set; }

        /// <summary>
        /// The space the border takes on each side.
        /// </summary>
        internal Padding Thickness
        {
            get
            {
                if (!IsShown)
                {
                    return Padding.Empty;
                }
                if (BoxStyle == BorderBoxStyle.FourBorders)
                {
                    return new Padding((int)Math.Ceiling(LeftWidth), (int)Math.Ceiling(TopWidth),
                        (int)Math.Ceiling(RightWidth), (int)Math.Ceiling(BottomWidth));
                }
                return new Padding((int)Math.Ceiling(Math.Max(0f, width)));
            }
        }

        /// <summary>
        /// Draws the border inside the given rectangle.
        /// </summary>
        internal void PaintBorder(Graphics g, Rectangle r)
        {
            if (!IsShown || r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            if (BoxStyle == BorderBoxStyle.FourBorders)
            {
                Side(g, LeftWidth, LeftColor, new Rectangle(r.Left, r.Top, (int)Math.Ceiling(LeftWidth), r.Height));
                Side(g, TopWidth, TopColor, new Rectangle(r.Left, r.Top, r.Width, (int)Math.Ceiling(TopWidth)));
                Side(g, RightWidth, RightColor, new Rectangle(r.Right - (int)Math.Ceiling(RightWidth), r.Top, (int)Math.Ceiling(RightWidth), r.Height));
                Side(g, BottomWidth, BottomColor, new Rectangle(r.Left, r.Bottom - (int)Math.Ceiling(BottomWidth), r.Width, (int)Math.Ceiling(BottomWidth)));
                return;
            }
            // Any BoxStyle other than FourBorders, OuterInnerBorders included, is drawn as one
            // plain rectangle in ForeColor. Telerik draws OuterInnerBorders as two nested borders.
            if (width <= 0)
            {
                return;
            }
            using (Pen pen = new Pen(ForeColor, width))
            {
                pen.Alignment = PenAlignment.Inset;
                g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }

        private void Side(Graphics g, float w, Color c, Rectangle r)
        {
            if (w <= 0)
            {
                return;
            }
            using (SolidBrush brush = new SolidBrush(c.IsEmpty ? ForeColor : c))
            {
                g.FillRectangle(brush, r);
            }
        }
    }

    /// <summary>
    /// The background of an element, painted in its first colour.
    /// </summary>
    public class FillPrimitive : VisualElement
    {
        public Color BackColor2 { get; set; }

        public Color BackColor3 { get; set; }

        public Color BackColor4 { get; set; }

        public GradientStyles GradientStyle { get; set; }

        internal void PaintFill(Graphics g, Rectangle r)
        {
            if (!IsShown || BackColor.IsEmpty || BackColor.A == 0)
            {
                return;
            }
            // Only the first colour is painted. BackColor2 to BackColor4 and GradientStyle are
            // stored but never read, whereas Telerik's FillPrimitive blends its colours as a
            // gradient that follows GradientStyle.
            using (SolidBrush brush = new SolidBrush(BackColor))
            {
                g.FillRectangle(brush, r);
            }
        }
    }
}

namespace Telerik.WinControls.Layouts
{
    /// <summary>
    /// Lays its children out in a row or a column.
    /// </summary>
    public class StackLayoutPanel : RadElement
    {
        public Orientation Orientation { get; set; }

        /// <summary>
        /// EqualChildrenWidth and EqualChildrenHeight are only stored, and no code here reads them.
        /// In Telerik they give the panel's children a common width or height.
        /// </summary>
        public bool EqualChildrenWidth { get; set; }

        public bool EqualChildrenHeight { get; set; }
    }

    /// <summary>
    /// Lays its children out docked to its sides.
    /// </summary>
    public class DockLayoutPanel : RadElement
    {
        public static void SetDock(RadElement element, Dock dock)
        {
            // The side is only recorded. ElementPainter never reads it and lays a
            // DockLayoutPanel's children out left to right in their order, whereas Telerik places
            // each child against the side it is docked to.
            element.dock = dock;
        }
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// A stack layout that is also a visual element.
    /// </summary>
    public class StackLayoutElement : LightVisualElement
    {
        public Orientation Orientation { get; set; }
    }

    /// <summary>
    /// A label inside an element tree.
    /// </summary>
    public class RadLabelElement : LightVisualElement
    {
    }

    public class RadLabelRootElement : RootRadElement
    {
        internal RadLabelRootElement()
        {
        }
    }

    /// <summary>
    /// The element of a panel: child 0 is its fill, child 1 its border.
    /// </summary>
    public class RadPanelElement : LightVisualElement
    {
        private readonly FillPrimitive fill = new FillPrimitive();
        private readonly BorderPrimitive border = new BorderPrimitive();

        internal RadPanelElement()
        {
            Children.Add(fill);
            Children.Add(border);
        }

        public BorderPrimitive PanelBorder
        {
            get { return border; }
        }

        public override Color BackColor
        {
            get { return fill.BackColor; }
            set { fill.BackColor = value; }
        }
    }
}
