// Stand-in for Telerik UI for WinForms, written from the project's callers: the control base and
// the plain controls (panel, scrollable panel, label, form), the message box and the theme
// registry, mapped onto System.Windows.Forms controls that paint and lay out for real.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;

namespace Telerik.WinControls
{
    /// <summary>
    /// Shows a System.Windows.Forms message box with the matching icon.
    /// </summary>
    public static class RadMessageBox
    {
        /// <summary>
        /// Every overload shows the plain System.Windows.Forms message box, where Telerik shows its
        /// own themed dialog form.
        /// </summary>
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, ToIcon(icon));
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            return owner == null
                ? MessageBox.Show(text, caption, buttons, ToIcon(icon))
                : MessageBox.Show(owner, text, caption, buttons, ToIcon(icon));
        }

        private static MessageBoxIcon ToIcon(RadMessageIcon icon)
        {
            switch (icon)
            {
                case RadMessageIcon.Error: return MessageBoxIcon.Error;
                case RadMessageIcon.Question: return MessageBoxIcon.Question;
                case RadMessageIcon.Exclamation: return MessageBoxIcon.Exclamation;
                // Any icon other than the three above, None included, shows the information icon
                // here, while Telerik shows no icon for None.
                default: return MessageBoxIcon.Information;
            }
        }
    }

    /// <summary>
    /// Remembers the application theme name; the stand-in controls draw in one fixed style.
    /// </summary>
    public static class ThemeResolutionService
    {
        public static string ApplicationThemeName { get; set; }
    }

    /// <summary>
    /// A control with an element tree. Subclasses add their elements to RootElement and may host
    /// one System.Windows.Forms control whose mouse and key events are passed on as this
    /// control's own.
    /// </summary>
    public class RadControl : ScrollableControl, ISupportInitialize
    {
        private readonly RootRadElement root;
        private string themeClassName;
        private ToolTip toolTip;
        private Control hosted;

        public RadControl()
        {
            root = new RootRadElement(this);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.UserPaint, true);
        }

        public RootRadElement RootElement
        {
            get { return root; }
        }

        /// <summary>
        /// True once the element tree is loaded: the handle exists or LoadElementTree ran.
        /// </summary>
        public bool IsLoaded { get; private set; }

        public virtual string ThemeClassName
        {
            get { return themeClassName ?? GetType().FullName; }
            set { themeClassName = value; }
        }

        public RadElement GetChildAt(int index)
        {
            return root.GetChildAt(index);
        }

        /// <summary>
        /// Readies the elements and lays the control out before it is first shown.
        /// </summary>
        public void LoadElementTree(Size desiredSize)
        {
            // desiredSize is ignored: PerformLayout lays the control out at its current size,
            // unlike Telerik, which measures and arranges the element tree at the size given.
            root.NotifyLoaded();
            IsLoaded = true;
            PerformLayout();
        }

        public virtual void BeginInit()
        {
        }

        public virtual void EndInit()
        {
        }

        /// <summary>
        /// Called when an element of this control changes; repaints by default.
        /// </summary>
        internal virtual void ElementChanged()
        {
            Invalidate();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            root.NotifyLoaded();
            IsLoaded = true;
            UpdateToolTip();
        }

        /// <summary>
        /// The text shown as this control's tool tip; by default that of the first element.
        /// </summary>
        internal virtual string ElementToolTipText
        {
            get { return root.Children.Count > 0 ? root.Children[0].ToolTipText : null; }
        }

        internal void UpdateToolTip()
        {
            string text = ElementToolTipText;
            if (string.IsNullOrEmpty(text) && toolTip == null)
            {
                return;
            }
            if (toolTip == null)
            {
                toolTip = new ToolTip();
            }
            toolTip.SetToolTip(hosted ?? this, text);
        }

        /// <summary>
        /// Fills this control with the given one and passes its input events on.
        /// </summary>
        internal void Host(Control inner)
        {
            hosted = inner;
            inner.Dock = DockStyle.Fill;
            Controls.Add(inner);
            inner.Click += (s, e) => OnClick(e);
            inner.DoubleClick += (s, e) => OnDoubleClick(e);
            inner.MouseClick += (s, e) => OnMouseClick(Translate(inner, e));
            inner.MouseDoubleClick += (s, e) => OnMouseDoubleClick(Translate(inner, e));
            inner.MouseDown += (s, e) => OnMouseDown(Translate(inner, e));
            inner.MouseUp += (s, e) => OnMouseUp(Translate(inner, e));
            inner.MouseMove += (s, e) => OnMouseMove(Translate(inner, e));
            inner.MouseEnter += (s, e) => OnMouseEnter(e);
            inner.MouseLeave += (s, e) => OnMouseLeave(e);
            inner.MouseWheel += (s, e) => OnMouseWheel(Translate(inner, e));
            inner.KeyDown += (s, e) => OnKeyDown(e);
            inner.KeyUp += (s, e) => OnKeyUp(e);
            inner.KeyPress += (s, e) => OnKeyPress(e);
            inner.GotFocus += (s, e) => OnGotFocus(e);
            inner.LostFocus += (s, e) => OnLostFocus(e);
            inner.Invalidated += (s, e) => OnInvalidated(e);
            inner.DragEnter += (s, e) => OnDragEnter(e);
            inner.DragOver += (s, e) => OnDragOver(e);
            inner.DragDrop += (s, e) => OnDragDrop(e);
            inner.DragLeave += (s, e) => OnDragLeave(e);
        }

        internal Control Hosted
        {
            get { return hosted; }
        }

        private static MouseEventArgs Translate(Control inner, MouseEventArgs e)
        {
            return new MouseEventArgs(e.Button, e.Clicks, e.X + inner.Left, e.Y + inner.Top, e.Delta);
        }

        public override bool Focused
        {
            get { return base.Focused || (hosted != null && hosted.Focused); }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && toolTip != null)
            {
                toolTip.Dispose();
                toolTip = null;
            }
            base.Dispose(disposing);
        }
    }
}

namespace Telerik.WinControls.Themes
{
    /// <summary>
    /// A theme component; only its name is kept.
    /// </summary>
    public class Windows7Theme : Component
    {
        public string ThemeName
        {
            get { return "Windows7"; }
        }
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// A container that paints its fill, its border from PanelElement.PanelBorder, and its text.
    /// </summary>
    public class RadPanel : RadControl
    {
        private readonly RadPanelElement panelElement = new RadPanelElement();
        private ContentAlignment textAlignment = ContentAlignment.TopLeft;

        public RadPanel()
        {
            RootElement.Children.Add(panelElement);
        }

        public RadPanelElement PanelElement
        {
            get { return panelElement; }
        }

        public ContentAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                textAlignment = value;
                Invalidate();
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                panelElement.Text = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            ((FillPrimitive)panelElement.GetChildAt(0)).PaintFill(e.Graphics, r);
            if (!string.IsNullOrEmpty(panelElement.Text))
            {
                Rectangle textBounds = Rectangle.Inflate(r, -3, -3);
                Color color = panelElement.ForeColor.IsEmpty ? ForeColor : panelElement.ForeColor;
                TextRenderer.DrawText(e.Graphics, panelElement.Text, Font, textBounds, Enabled ? color : SystemColors.GrayText,
                    ElementPainter.TextFlags(textAlignment, true));
            }
            panelElement.PanelBorder.PaintBorder(e.Graphics, r);
        }
    }

    /// <summary>
    /// A panel that scrolls its children.
    /// </summary>
    public class RadScrollablePanel : RadControl
    {
        private readonly RadScrollablePanelElement panelElement = new RadScrollablePanelElement();

        public RadScrollablePanel()
        {
            RootElement.Children.Add(panelElement);
            AutoScroll = true;
            // Mono's scrolling fails for good once the panel is lower or narrower than a scroll
            // bar (the scroll bar's value falls out of its range), so it keeps at least that size.
            MinimumSize = new Size(SystemInformation.VerticalScrollBarWidth + 1, SystemInformation.HorizontalScrollBarHeight + 1);
        }

        public RadScrollablePanelElement PanelElement
        {
            get { return panelElement; }
        }

        public VScrollProperties VerticalScrollbar
        {
            // This gives the WinForms scroll properties of this control, unlike Telerik, where
            // this property is a RadVScrollBar control.
            get { return VerticalScroll; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            panelElement.Border.PaintBorder(e.Graphics, ClientRectangle);
        }
    }

    /// <summary>
    /// The element of a scrollable panel: its border.
    /// </summary>
    public class RadScrollablePanelElement : LightVisualElement
    {
        private readonly BorderPrimitive border = new BorderPrimitive();

        internal RadScrollablePanelElement()
        {
            Children.Add(border);
        }

        public BorderPrimitive Border
        {
            get { return border; }
        }
    }

    /// <summary>
    /// A label that paints its text and image; with AutoSize it takes the size of its text.
    /// </summary>
    public class RadLabel : RadControl
    {
        private readonly RadLabelElement labelElement = new RadLabelElement();
        private Image image;
        private ContentAlignment imageAlignment = ContentAlignment.MiddleLeft;

        public RadLabel()
        {
            RootElement.Children.Add(labelElement);
            labelElement.TextWrap = false;
            labelElement.TextAlignment = ContentAlignment.TopLeft;
            AutoSize = true;
            TabStop = false;
        }

        public RadLabelElement LabelElement
        {
            get { return labelElement; }
        }

        [DefaultValue(true)]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set
            {
                base.AutoSize = value;
                AdjustSize();
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                labelElement.Text = value;
                AdjustSize();
                Invalidate();
            }
        }

        public ContentAlignment TextAlignment
        {
            get { return labelElement.TextAlignment; }
            set { labelElement.TextAlignment = value; }
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                AdjustSize();
                Invalidate();
            }
        }

        public ContentAlignment ImageAlignment
        {
            get { return imageAlignment; }
            set
            {
                imageAlignment = value;
                Invalidate();
            }
        }

        internal override string ElementToolTipText
        {
            get { return labelElement.ToolTipText; }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            AdjustSize();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size text = TextRenderer.MeasureText(Text ?? "", Font);
            int w = text.Width + Padding.Horizontal;
            int h = text.Height + Padding.Vertical;
            if (image != null)
            {
                w += image.Width + 2;
                h = Math.Max(h, image.Height + Padding.Vertical);
            }
            return new Size(w, h);
        }

        private void AdjustSize()
        {
            if (AutoSize)
            {
                Size = GetPreferredSize(Size.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            if (image != null)
            {
                Rectangle ir = Align(new Size(image.Width, image.Height), r, imageAlignment);
                e.Graphics.DrawImage(image, ir);
                if (imageAlignment == ContentAlignment.MiddleLeft || imageAlignment == ContentAlignment.TopLeft
                    || imageAlignment == ContentAlignment.BottomLeft)
                {
                    r = new Rectangle(ir.Right + 2, r.Y, Math.Max(0, r.Right - ir.Right - 2), r.Height);
                }
            }
            Color color = labelElement.ForeColor.IsEmpty ? ForeColor : labelElement.ForeColor;
            Font font = labelElement.HasFont ? labelElement.Font : Font;
            TextRenderer.DrawText(e.Graphics, Text, font, r, Enabled ? color : SystemColors.GrayText,
                ElementPainter.TextFlags(labelElement.TextAlignment, labelElement.TextWrap));
        }

        internal static Rectangle Align(Size size, Rectangle r, ContentAlignment alignment)
        {
            int x = r.X;
            int y = r.Y + (r.Height - size.Height) / 2;
            switch (alignment)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    x = r.X + (r.Width - size.Width) / 2;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    x = r.Right - size.Width;
                    break;
            }
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    y = r.Y;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = r.Bottom - size.Height;
                    break;
            }
            return new Rectangle(new Point(x, y), size);
        }
    }

    /// <summary>
    /// A form with a root element, like the other controls.
    /// </summary>
    public class RadForm : Form
    {
        private readonly RootRadElement root;

        public RadForm()
        {
            // This stays a plain Form with the system title bar and frame, while Telerik's RadForm
            // paints its own themed title bar and border.
            root = new RootRadElement(this);
        }

        public RootRadElement RootElement
        {
            get { return root; }
        }

    }
}
