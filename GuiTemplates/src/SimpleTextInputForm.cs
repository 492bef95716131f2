/*
 * A small dialog for entering one line of text that optionally shows a message and OK/Cancel
 * links. An optional regex limits input. TextChanging vetoes any edit whose resulting text the
 * regex would not match in full. TextChanged turns spaces into underscores when the regex refuses
 * a space but accepts an underscore. The suspendEvent flag stops that rewrite from re-entering
 * both handlers. DialogResult is set by Enter, Escape, the links, or FormClosing, and callers read
 * the entered text through getUserInputText.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    public partial class SimpleTextInputForm : Form
    {
        /// <summary>
        /// Null means any text is accepted; otherwise isMatch requires the first match to cover the
        /// whole text.
        /// </summary>
        Regex restrictions = null;
        bool showButtons = false;
        bool focusTextBox = false;
        /// <summary>
        /// Set while TextChanged assigns the rewritten text, so the nested TextChanging and
        /// TextChanged events skip their checks.
        /// </summary>
        bool suspendEvent = false;
        /// <summary>
        /// Chains to the main constructor, then docks a 30-pixel label panel on top when the
        /// message is non-empty.
        /// </summary>
        public SimpleTextInputForm(string title, string text, string message, Regex restrictions = null, bool showButtons = false, bool focused = false)
            : this(title, text, restrictions, showButtons, focused)
        {
            if (!string.IsNullOrEmpty(message))
            {
                BorderlessPanel topPanel = new BorderlessPanel();
                topPanel.Dock = DockStyle.Top;
                topPanel.Padding = new Padding(5, 5, 5, 5);
                topPanel.Height = 30;
                RadLabel label = new RadLabel();
                label.Text = message;
                label.Dock = DockStyle.Fill;
                label.AutoSize = false;
                label.TextAlignment = ContentAlignment.MiddleLeft;
                topPanel.Controls.Add(label);
                AutoReplaceWhitespaceWithUnderscore = true;
                this.Controls.Add(topPanel);
            }
        }

        public SimpleTextInputForm(string title, string text, Regex restrictions = null, bool showButtons = false, bool focused = false)
        {
            InitializeComponent();
            this.Text = title;
            // None marks that no link or key has decided the outcome yet; FormClosing relies on
            // this.
            this.DialogResult = DialogResult.None;
            this.showButtons = showButtons;
            this.ShowInTaskbar = false;
            this.restrictions = restrictions;
            this.focusTextBox = focused;
            initGui();
            // Without the link panel, only Enter, Escape or closing the window can finish the
            // dialog.
            if (!showButtons)
            {
                this.Controls.Remove(buttonPanel);
            }
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.textInputBox.Text = text;
            this.textInputBox.SelectionStart = textInputBox.Text.Length; // so if we start with a file like "__blah", we select the end number part.
            this.FormClosing += new FormClosingEventHandler(SimpleTextInputForm_FormClosing);
            this.Shown += SimpleTextInputForm_Shown;
            textInputBox.KeyDown += textInputBox_KeyDown;
            AutoReplaceWhitespaceWithUnderscore = true;
        }

        /// <summary>
        /// Enter closes with OK only if the text matches; otherwise the dialog stays open.
        /// </summary>
        void textInputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                okLink_Click(okLink, null);
            }
            else if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(cancelLink, null);
            }
        }

        void SimpleTextInputForm_Shown(object sender, EventArgs e)
        {
            if (focusTextBox)
            {
                textInputBox.Focus();
            }
        }
        /// <summary>
        /// Unlike the other message overload, this one puts a read-only wrapped text box inside the
        /// text panel and grows the form to fit. For example, "a\nb\nc" gives 3 lines, so 54 pixels
        /// are added.
        /// </summary>
        public SimpleTextInputForm(string title, string text, string message, Regex restrictions = null, bool showButtons = false)
            : this(title, text, restrictions, showButtons)
        {
            this.SuspendLayout();
            RadTextBox messageBox = new RadTextBox();
            messageBox.AutoSize = false;
            messageBox.WordWrap = true;
            messageBox.ReadOnly = true;
            messageBox.TextBoxElement.Border.Width = 0;
            messageBox.BackColor = System.Drawing.Color.Transparent;
            messageBox.ForeColor = System.Drawing.Color.Black;
            messageBox.Multiline = true;
            messageBox.Width = textInputBox.Width;
            messageBox.Text = message;
            messageBox.TextBoxElement.Alignment = ContentAlignment.TopLeft;
            messageBox.Font = textInputBox.Font;
            // Counts only explicit newline-separated lines; lines wrapped by WordWrap add no
            // height.
            int lines = message.Split('\n').Length;
            messageBox.Height = lines * 18;
            messageBox.Location = new System.Drawing.Point(4, 3);
            messageBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.Height += messageBox.Height;
            textBoxPanel.Controls.Add(messageBox);
            this.ResumeLayout();
            AutoReplaceWhitespaceWithUnderscore = true;
        }

        void SimpleTextInputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close that no link or key decided is OK only for non-empty matching text. For
            // example, with [a-z]+, "abc" gives OK, while "" and "ab1" give Cancel.
            if (!showButtons && this.DialogResult == System.Windows.Forms.DialogResult.None)
            {
                this.DialogResult = isMatch(textInputBox.Text) && !string.IsNullOrEmpty(textInputBox.Text)  ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
            }
            else if (showButtons && this.DialogResult == System.Windows.Forms.DialogResult.None)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        void initGui()
        {
            this.textInputBox.Font = new Font(DefaultFont.FontFamily, 10);
            this.textInputBox.TextChanging += textInputBox_TextChanging;
            this.textInputBox.TextChanged += textInputBox_TextChanged;
        }

        /// <summary>
        /// Replacing spaces with underscores keeps the length the same, so the caret position saved
        /// before assigning Text is still valid afterwards.
        /// </summary>
        void textInputBox_TextChanged(object sender, EventArgs e)
        {
            if (!suspendEvent)
            {
                suspendEvent = true;
                int selStart = this.textInputBox.SelectionStart;
                this.textInputBox.Text = replaceSpacesWithUnderscoresIfAllowed(textInputBox.Text);
                this.textInputBox.SelectionStart = selStart;
                suspendEvent = false;
            }
        }

        public string NullText { get { return textInputBox.NullText; } set { textInputBox.NullText = value; } }
        public bool Multiline { get { return textInputBox.Multiline; } set { textInputBox.Multiline = value; } }

        void textInputBox_TextChanging(object sender, TextChangingEventArgs e)
        {
            // The check runs only when the box already holds text, so while it is empty the next
            // edit is never vetoed here.
            if (!suspendEvent && restrictions != null && !string.IsNullOrEmpty(this.textInputBox.Text))
            {
                string txt = replaceSpacesWithUnderscoresIfAllowed(e.NewValue);

                if (!isMatch(txt))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Replaces only when a lone space fails the regex and a lone underscore passes. With no
        /// regex, isMatch(" ") is true, so no replacement happens. With [A-Za-z0-9_]+, "my file"
        /// becomes "my_file".
        /// </summary>
        string replaceSpacesWithUnderscoresIfAllowed(string txt)
        {
            if (AutoReplaceWhitespaceWithUnderscore && txt.Contains(" ") && !this.isMatch(" ") && isMatch("_"))
            {
                txt = txt.Replace(" ", "_");
            }
            return txt;
        }

        /// <summary>
        /// Null regex or empty text always passes. Otherwise the leftmost match must be as long as
        /// the text: \d+ on "12a" matches "12", and 2 is not 3, so it fails.
        /// </summary>
        bool isMatch(string text)
        {
            return restrictions == null || string.IsNullOrEmpty(text) ||  restrictions.Match(text).Value.Length == text.Length;
        }

        /// <summary>
        /// Non-matching text leaves the form open with DialogResult still None.
        /// </summary>
        void okLink_Click(object sender, EventArgs e)
        {
            if (isMatch(textInputBox.Text))
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Every constructor sets this to true, so callers can only turn it off after construction.
        /// </summary>
        public bool AutoReplaceWhitespaceWithUnderscore { get; set; }

        /// <summary>
        /// Returns the box's text whatever the outcome, so callers should check DialogResult before
        /// using it.
        /// </summary>
        public string getUserInputText()
        {
            return textInputBox.Text;
        }
    }
}
