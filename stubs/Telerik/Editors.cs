// Stand-in for Telerik UI for WinForms, written from the project's callers: the input controls
// (text box, auto-complete token box, button, check box, progress bar, date picker), each over
// the matching System.Windows.Forms control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Data;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// The text box part of a text box element.
    /// </summary>
    public class RadTextBoxItem : RadItem
    {
        public bool UseDefaultDisabledPaint { get; set; }
    }

    /// <summary>
    /// The element of a text box: child 0 its text box, child 1 its fill, child 2 its border.
    /// </summary>
    public class RadTextBoxElement : LightVisualElement
    {
        private readonly RadTextBoxItem textBoxItem = new RadTextBoxItem();
        private readonly FillPrimitive fill = new FillPrimitive();
        private readonly BorderPrimitive border = new BorderPrimitive();

        internal RadTextBoxElement()
        {
            Children.Add(textBoxItem);
            Children.Add(fill);
            Children.Add(border);
        }

        public RadTextBoxItem TextBoxItem
        {
            get { return textBoxItem; }
        }

        public BorderPrimitive Border
        {
            get { return border; }
        }

        public FillPrimitive Fill
        {
            get { return fill; }
        }

        public override Color BackColor
        {
            get { return fill.BackColor; }
            set { fill.BackColor = value; }
        }
    }

    /// <summary>
    /// A text box with a border from TextBoxElement.Border, a grey NullText while empty, and a
    /// cancelable TextChanging event.
    /// </summary>
    public class RadTextBox : RadControl
    {
        internal readonly TextBox textBox = new TextBox();
        private readonly RadTextBoxElement textBoxElement;
        private readonly Label nullTextLabel = new Label();
        private string lastText = "";
        private bool reverting;

        public RadTextBox() : this(new RadTextBoxElement())
        {
        }

        internal RadTextBox(RadTextBoxElement element)
        {
            textBoxElement = element;
            RootElement.Children.Add(textBoxElement);
            BackColor = SystemColors.Window;
            textBox.BorderStyle = BorderStyle.None;
            Host(textBox);
            nullTextLabel.ForeColor = SystemColors.GrayText;
            nullTextLabel.BackColor = Color.Transparent;
            nullTextLabel.AutoSize = true;
            nullTextLabel.Location = new Point(0, 0);
            nullTextLabel.Visible = false;
            nullTextLabel.Click += (s, e) => textBox.Focus();
            textBox.Controls.Add(nullTextLabel);
            textBox.TextChanged += TextBox_TextChanged;
            textBox.GotFocus += (s, e) => UpdateNullText();
            textBox.LostFocus += (s, e) => UpdateNullText();
            AutoSize = true;
            ApplyElement();
        }

        public RadTextBoxElement TextBoxElement
        {
            get { return textBoxElement; }
        }

        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value ?? ""; }
        }

        public string NullText
        {
            get { return nullTextLabel.Text; }
            set
            {
                nullTextLabel.Text = value;
                UpdateNullText();
            }
        }

        public bool Multiline
        {
            get { return textBox.Multiline; }
            set
            {
                textBox.Multiline = value;
                AdjustHeight();
            }
        }

        public bool ReadOnly
        {
            get { return textBox.ReadOnly; }
            set { textBox.ReadOnly = value; }
        }

        public bool WordWrap
        {
            get { return textBox.WordWrap; }
            set { textBox.WordWrap = value; }
        }

        public int MaxLength
        {
            get { return textBox.MaxLength; }
            set { textBox.MaxLength = value; }
        }

        public char PasswordChar
        {
            get { return textBox.PasswordChar; }
            set { textBox.PasswordChar = value; }
        }

        public bool AcceptsReturn
        {
            get { return textBox.AcceptsReturn; }
            set { textBox.AcceptsReturn = value; }
        }

        public ScrollBars ScrollBars
        {
            get { return textBox.ScrollBars; }
            set { textBox.ScrollBars = value; }
        }

        public int SelectionStart
        {
            get { return textBox.SelectionStart; }
            set { textBox.SelectionStart = value; }
        }

        [DefaultValue(true)]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set
            {
                base.AutoSize = value;
                AdjustHeight();
            }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                textBox.BackColor = value;
            }
        }

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                textBox.ForeColor = value;
            }
        }

        public event TextChangingEventHandler TextChanging;

        public void SelectAll()
        {
            textBox.SelectAll();
        }

        public new bool Focus()
        {
            return textBox.Focus();
        }

        public void Select(int start, int length)
        {
            textBox.Select(start, length);
        }

        public void Clear()
        {
            textBox.Clear();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!textBox.Focused)
            {
                textBox.Focus();
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            textBox.Font = Font;
            nullTextLabel.Font = Font;
            AdjustHeight();
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (reverting)
            {
                return;
            }
            string newText = textBox.Text;
            if (TextChanging != null)
            {
                TextChangingEventArgs changing = new TextChangingEventArgs(lastText, newText);
                TextChanging(this, changing);
                if (changing.Cancel)
                {
                    int caret = Math.Max(0, textBox.SelectionStart - (newText.Length - lastText.Length));
                    reverting = true;
                    textBox.Text = lastText;
                    textBox.SelectionStart = Math.Min(caret, lastText.Length);
                    reverting = false;
                    return;
                }
            }
            lastText = newText;
            UpdateNullText();
            OnTextChanged(e);
        }

        private void UpdateNullText()
        {
            nullTextLabel.Visible = !string.IsNullOrEmpty(nullTextLabel.Text) && textBox.TextLength == 0 && !textBox.Focused;
        }

        internal override void ElementChanged()
        {
            ApplyElement();
            base.ElementChanged();
        }

        private void ApplyElement()
        {
            Padding p = textBoxElement.Border.Thickness;
            Padding wanted = new Padding(p.Left + 2, p.Top + 2, p.Right + 2, p.Bottom + 2);
            if (Padding != wanted)
            {
                Padding = wanted;
                AdjustHeight();
            }
            if (!textBoxElement.BackColor.IsEmpty && textBox.BackColor != textBoxElement.BackColor)
            {
                BackColor = textBoxElement.BackColor;
            }
        }

        private void AdjustHeight()
        {
            if (AutoSize && !textBox.Multiline)
            {
                Height = textBox.PreferredHeight + Padding.Vertical;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            textBoxElement.Border.PaintBorder(e.Graphics, ClientRectangle);
        }
    }

    /// <summary>
    /// One token of an auto-complete box.
    /// </summary>
    public class RadTokenizedTextItem
    {
        internal RadTokenizedTextItem(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The tokens of an auto-complete box; CollectionChanged reports added and removed tokens.
    /// </summary>
    public class RadTokenizedTextItemCollection : ReadOnlyCollection<RadTokenizedTextItem>
    {
        internal RadTokenizedTextItemCollection() : base(new List<RadTokenizedTextItem>())
        {
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;

        internal void Replace(List<RadTokenizedTextItem> tokens)
        {
            List<RadTokenizedTextItem> removed = Items.Where(old => !tokens.Any(t => t.Text == old.Text)).ToList();
            List<RadTokenizedTextItem> added = tokens.Where(t => !Items.Any(old => old.Text == t.Text)).ToList();
            List<RadTokenizedTextItem> kept = tokens.Select(t => Items.FirstOrDefault(old => old.Text == t.Text) ?? t).ToList();
            Items.Clear();
            foreach (RadTokenizedTextItem item in kept)
            {
                Items.Add(item);
            }
            if (CollectionChanged != null)
            {
                if (removed.Count > 0)
                {
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed));
                }
                if (added.Count > 0)
                {
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added));
                }
            }
        }
    }

    /// <summary>
    /// The look of one token, set by TextBlockFormatting handlers.
    /// </summary>
    public class TokenizedTextBlockElement : LightVisualElement
    {
        internal TokenizedTextBlockElement(RadTokenizedTextItem item)
        {
            Item = item;
            Text = item.Text;
            AllowRemove = true;
        }

        public RadTokenizedTextItem Item { get; private set; }

        public int ElementSpacing { get; set; }

        /// <summary>
        /// False keeps the token in the box when its text is deleted.
        /// </summary>
        public bool AllowRemove { get; set; }
    }

    /// <summary>
    /// The element of an auto-complete box: the text box element plus the token list.
    /// </summary>
    public class RadAutoCompleteBoxElement : RadTextBoxElement
    {
        private readonly RadTokenizedTextItemCollection items = new RadTokenizedTextItemCollection();
        private readonly RadListDataItemCollection autoCompleteItems = new RadListDataItemCollection(null);

        public RadTokenizedTextItemCollection Items
        {
            get { return items; }
        }

        public RadListDataItemCollection AutoCompleteItems
        {
            get { return autoCompleteItems; }
        }

        public BindingContext BindingContext { get; set; }
    }

    public delegate void TokenValidatingEventHandler(object sender, TokenValidatingEventArgs e);

    public class TokenValidatingEventArgs : EventArgs
    {
        internal TokenValidatingEventArgs(string text)
        {
            Text = text;
            IsValidToken = true;
        }

        public string Text { get; private set; }

        public bool IsValidToken { get; set; }
    }

    public delegate void TextBlockFormattingEventHandler(object sender, TextBlockFormattingEventArgs e);

    public class TextBlockFormattingEventArgs : EventArgs
    {
        internal TextBlockFormattingEventArgs(LightVisualElement textBlock)
        {
            TextBlock = textBlock;
        }

        public LightVisualElement TextBlock { get; private set; }
    }

    /// <summary>
    /// A text box holding delimiter-separated tokens: finished tokens are validated and listed in
    /// Items, and a pop-up list suggests AutoCompleteItems (or AutoCompleteDataSource entries)
    /// that contain the token being typed.
    /// </summary>
    public class RadAutoCompleteBox : RadTextBox
    {
        private readonly RadAutoCompleteBoxElement boxElement;
        private readonly RadListElement listElement = new RadListElement();
        private readonly ToolStripDropDown popup = new ToolStripDropDown();
        private readonly ListBox suggestions = new ListBox();
        private readonly Dictionary<string, TokenizedTextBlockElement> blocks = new Dictionary<string, TokenizedTextBlockElement>();
        private char delimiter = ';';
        private bool tokenizing;

        public RadAutoCompleteBox() : this(new RadAutoCompleteBoxElement())
        {
        }

        private RadAutoCompleteBox(RadAutoCompleteBoxElement element) : base(element)
        {
            boxElement = element;
            suggestions.BorderStyle = BorderStyle.None;
            suggestions.IntegralHeight = false;
            suggestions.Format += Suggestions_Format;
            suggestions.MouseClick += (s, e) => AcceptSuggestion();
            ToolStripControlHost host = new ToolStripControlHost(suggestions);
            host.Margin = Padding.Empty;
            host.Padding = Padding.Empty;
            popup.Items.Add(host);
            popup.AutoClose = true;
            popup.Padding = Padding.Empty;
            textBox.KeyDown += TextBox_KeyDown;
            AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        }

        public new RadAutoCompleteBoxElement TextBoxElement
        {
            get { return boxElement; }
        }

        public RadTokenizedTextItemCollection Items
        {
            get { return boxElement.Items; }
        }

        public RadListDataItemCollection AutoCompleteItems
        {
            get { return boxElement.AutoCompleteItems; }
        }

        public object AutoCompleteDataSource { get; set; }

        public AutoCompleteMode AutoCompleteMode { get; set; }

        public RadListElement ListElement
        {
            get { return listElement; }
        }

        public char Delimiter
        {
            get { return delimiter; }
            set
            {
                delimiter = value;
                Tokenize();
            }
        }

        public bool IsReadOnly
        {
            get { return ReadOnly; }
            set
            {
                ReadOnly = value;
                Tokenize();
            }
        }

        public int CaretIndex
        {
            get { return SelectionStart; }
            set { SelectionStart = value; }
        }

        public event TokenValidatingEventHandler TokenValidating;

        public event TextBlockFormattingEventHandler TextBlockFormatting;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Tokenize();
            ShowSuggestions();
        }

        /// <summary>
        /// Turns the finished parts of the text into tokens; a part that a TokenValidating handler
        /// rejects is taken out of the text.
        /// </summary>
        private void Tokenize()
        {
            if (tokenizing)
            {
                return;
            }
            tokenizing = true;
            try
            {
                string text = Text;
                string[] parts = text.Split(delimiter);
                List<RadTokenizedTextItem> tokens = new List<RadTokenizedTextItem>();
                List<string> keptParts = new List<string>();
                bool rejected = false;
                for (int i = 0; i < parts.Length; i++)
                {
                    string part = parts[i].Trim();
                    bool finished = i < parts.Length - 1;
                    if (!finished || part.Length == 0)
                    {
                        keptParts.Add(parts[i]);
                        continue;
                    }
                    if (!Items.Any(t => t.Text == part) && TokenValidating != null)
                    {
                        TokenValidatingEventArgs validating = new TokenValidatingEventArgs(part);
                        TokenValidating(this, validating);
                        if (!validating.IsValidToken)
                        {
                            rejected = true;
                            continue;
                        }
                    }
                    tokens.Add(new RadTokenizedTextItem(part));
                    keptParts.Add(parts[i]);
                }
                foreach (TokenizedTextBlockElement block in blocks.Values)
                {
                    if (!block.AllowRemove && !tokens.Any(t => t.Text == block.Item.Text))
                    {
                        // A token its formatting made undeletable comes back.
                        tokens.Add(block.Item);
                        keptParts.Insert(Math.Max(0, keptParts.Count - 1), block.Item.Text);
                        rejected = true;
                    }
                }
                if (rejected)
                {
                    Text = string.Join(delimiter.ToString(), keptParts);
                    SelectionStart = Text.Length;
                }
                Items.Replace(tokens);
                FormatBlocks();
            }
            finally
            {
                tokenizing = false;
            }
        }

        private void FormatBlocks()
        {
            foreach (string gone in blocks.Keys.Where(k => !Items.Any(t => t.Text == k)).ToList())
            {
                blocks.Remove(gone);
            }
            if (TextBlockFormatting == null)
            {
                return;
            }
            TokenizedTextBlockElement block = null;
            foreach (RadTokenizedTextItem item in Items)
            {
                if (!blocks.TryGetValue(item.Text, out block))
                {
                    block = new TokenizedTextBlockElement(item);
                    blocks[item.Text] = block;
                }
                TextBlockFormatting(this, new TextBlockFormattingEventArgs(block));
            }
            if (block != null)
            {
                // The text box shows all tokens in one run, so it takes the look of the blocks.
                if (!block.BackColor.IsEmpty)
                {
                    textBox.BackColor = block.BackColor;
                }
                if (!block.ForeColor.IsEmpty)
                {
                    textBox.ForeColor = block.ForeColor;
                }
            }
        }

        private IEnumerable<object> Candidates()
        {
            if (AutoCompleteItems.Count > 0)
            {
                return AutoCompleteItems.Cast<object>();
            }
            IEnumerable source = AutoCompleteDataSource as IEnumerable;
            return source != null && !(source is string) ? source.Cast<object>() : Enumerable.Empty<object>();
        }

        private string CurrentPart()
        {
            string text = Text.Substring(0, Math.Min(SelectionStart, Text.Length));
            int start = text.LastIndexOf(delimiter) + 1;
            return text.Substring(start).Trim();
        }

        private void ShowSuggestions()
        {
            if (tokenizing || !textBox.Focused || ReadOnly || AutoCompleteMode == AutoCompleteMode.None)
            {
                return;
            }
            string part = CurrentPart();
            if (part.Length == 0)
            {
                popup.Close();
                return;
            }
            List<object> matches = Candidates()
                .Where(c => CandidateText(c).IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0
                    && !Items.Any(t => t.Text == CandidateText(c)))
                .Take(50).ToList();
            if (matches.Count == 0)
            {
                popup.Close();
                return;
            }
            suggestions.BeginUpdate();
            suggestions.Items.Clear();
            suggestions.Items.AddRange(matches.ToArray());
            suggestions.EndUpdate();
            suggestions.SelectedIndex = 0;
            suggestions.Size = new Size(Math.Max(Width, 120), Math.Min(matches.Count, 8) * suggestions.ItemHeight + 4);
            if (!popup.Visible)
            {
                popup.Show(this, new Point(0, Height));
                textBox.Focus();
            }
        }

        private static string CandidateText(object candidate)
        {
            RadListDataItem item = candidate as RadListDataItem;
            return item != null ? item.Text : Convert.ToString(candidate);
        }

        private void Suggestions_Format(object sender, ListControlConvertEventArgs e)
        {
            RadListDataItem item = e.ListItem as RadListDataItem;
            string text = CandidateText(e.ListItem);
            if (item != null)
            {
                text = listElement.FormatItem(item);
            }
            e.Value = text;
        }

        private void AcceptSuggestion()
        {
            if (suggestions.SelectedItem == null)
            {
                return;
            }
            string chosen = CandidateText(suggestions.SelectedItem);
            string text = Text;
            int caret = Math.Min(SelectionStart, text.Length);
            int start = text.Substring(0, caret).LastIndexOf(delimiter) + 1;
            popup.Close();
            Text = text.Substring(0, start) + chosen + delimiter + text.Substring(caret);
            SelectionStart = start + chosen.Length + 1;
            textBox.Focus();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!popup.Visible)
            {
                return;
            }
            if (e.KeyCode == Keys.Down && suggestions.SelectedIndex < suggestions.Items.Count - 1)
            {
                suggestions.SelectedIndex++;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Up && suggestions.SelectedIndex > 0)
            {
                suggestions.SelectedIndex--;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab)
            {
                AcceptSuggestion();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                popup.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                popup.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The element of a button: ShowBorder and the fill colour feed the flat button it draws.
    /// </summary>
    public class RadButtonElement : LightVisualElement
    {
        private readonly FillPrimitive fill = new FillPrimitive();
        private readonly BorderPrimitive border = new BorderPrimitive();
        private bool showBorder = true;

        internal RadButtonElement()
        {
            Children.Add(fill);
            Children.Add(border);
        }

        public bool ShowBorder
        {
            get { return showBorder; }
            set
            {
                showBorder = value;
                Invalidate();
            }
        }

        internal FillPrimitive ButtonFill
        {
            get { return fill; }
        }
    }

    /// <summary>
    /// A flat System.Windows.Forms button.
    /// </summary>
    public class RadButton : RadControl
    {
        private readonly Button button = new Button();
        private readonly RadButtonElement buttonElement = new RadButtonElement();

        public RadButton()
        {
            RootElement.Children.Add(buttonElement);
            button.FlatStyle = FlatStyle.Flat;
            button.UseVisualStyleBackColor = false;
            Host(button);
            ApplyElement();
        }

        public RadButtonElement ButtonElement
        {
            get { return buttonElement; }
        }

        public override string Text
        {
            get { return button.Text; }
            set
            {
                button.Text = value;
                base.Text = value;
            }
        }

        public Image Image
        {
            get { return button.Image; }
            set { button.Image = value; }
        }

        public ContentAlignment ImageAlignment
        {
            get { return button.ImageAlign; }
            set { button.ImageAlign = value; }
        }

        public TextImageRelation TextImageRelation
        {
            get { return button.TextImageRelation; }
            set { button.TextImageRelation = value; }
        }

        internal override void ElementChanged()
        {
            ApplyElement();
            base.ElementChanged();
        }

        private void ApplyElement()
        {
            button.FlatAppearance.BorderSize = buttonElement.ShowBorder ? 1 : 0;
            Color fill = buttonElement.ButtonFill.BackColor;
            button.BackColor = fill.IsEmpty ? SystemColors.Control : fill;
            button.FlatAppearance.MouseOverBackColor = button.BackColor;
        }
    }

    /// <summary>
    /// A System.Windows.Forms check box.
    /// </summary>
    public class RadCheckBox : RadControl
    {
        private readonly CheckBox checkBox = new CheckBox();

        public RadCheckBox()
        {
            RootElement.Children.Add(new LightVisualElement());
            checkBox.AutoSize = false;
            Host(checkBox);
            checkBox.CheckStateChanged += (s, e) =>
            {
                if (CheckStateChanged != null)
                {
                    CheckStateChanged(this, e);
                }
            };
            AutoSize = true;
        }

        public override string Text
        {
            get { return checkBox.Text; }
            set
            {
                checkBox.Text = value;
                base.Text = value;
                if (AutoSize)
                {
                    Size = GetPreferredSize(Size.Empty);
                }
            }
        }

        public bool Checked
        {
            get { return checkBox.Checked; }
            set { checkBox.Checked = value; }
        }

        public CheckState CheckState
        {
            get { return checkBox.CheckState; }
            set { checkBox.CheckState = value; }
        }

        public ToggleState ToggleState
        {
            get { return (ToggleState)(int)checkBox.CheckState; }
            set { checkBox.CheckState = (CheckState)(int)value; }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return checkBox.GetPreferredSize(proposedSize);
        }

        public event EventHandler CheckStateChanged;
    }

    /// <summary>
    /// A progress bar that paints its bar and its text.
    /// </summary>
    public class RadProgressBar : RadControl
    {
        /// <summary>
        /// Minimum and Maximum are fixed at 0 and 100 in this stub, and Value1 is clamped to that
        /// range; in Telerik, Minimum and Maximum are settable properties of RadProgressBar.
        /// </summary>
        private const int Minimum = 0;
        private const int Maximum = 100;
        private int value1;

        public RadProgressBar()
        {
            RootElement.Children.Add(new LightVisualElement());
            BackColor = Color.White;
            Size = new Size(130, 24);
        }

        public int Value1
        {
            get { return value1; }
            set
            {
                value1 = Math.Max(Minimum, Math.Min(Maximum, value));
                Invalidate();
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            int w = (int)((r.Width - 2) * (double)(value1 - Minimum) / (Maximum - Minimum));
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(120, 190, 90)))
            {
                e.Graphics.FillRectangle(brush, r.X + 1, r.Y + 1, w, r.Height - 2);
            }
            using (Pen pen = new Pen(Color.FromArgb(156, 170, 186)))
            {
                e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, r, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>
    /// A date picker whose check box stands for a value that is set; NullableValue is null while
    /// it is cleared.
    /// </summary>
    public class RadDateTimePicker : RadControl
    {
        private readonly DateTimePicker picker = new DateTimePicker();

        public RadDateTimePicker()
        {
            RootElement.Children.Add(new LightVisualElement());
            picker.ShowCheckBox = true;
            Host(picker);
            Height = picker.PreferredHeight;
            picker.ValueChanged += (s, e) =>
            {
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            };
        }

        public DateTime? NullableValue
        {
            get { return picker.Checked ? picker.Value : (DateTime?)null; }
            set
            {
                if (value.HasValue)
                {
                    picker.Value = value.Value;
                    picker.Checked = true;
                }
                else
                {
                    picker.Checked = false;
                }
            }
        }

        public string NullText { get; set; }

        public DateTimePickerFormat Format
        {
            get { return picker.Format; }
            set { picker.Format = value; }
        }

        public event EventHandler ValueChanged;
    }
}
