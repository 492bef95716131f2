using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GuiTemplates;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace ProteomicssGuiTemplate.RuleEditor
{
    /// <summary>
    /// Dialog for building a parsing rule: a '$'-separated row of tokens, each one a keyword such
    /// as [Name] or, when allowed, a piece of custom text such as "_". Keywords are picked from
    /// the list (double click or "Add Keyword"); the rule box takes typed tokens as well.
    /// </summary>
    public class ParsingRuleEditorForm : Form
    {
        private static readonly char DELIMITER = '$';

        private HashSet<string> keywords;
        private bool allowCustom;

        private RadAutoCompleteBox ruleBox = new RadAutoCompleteBox();
        private RadListControl keywordList = new RadListControl();
        private RadTextBox customTextBox = new RadTextBox();
        private LinkLabelTemplate addKeywordLink = new LinkLabelTemplate("Add Keyword");
        private LinkLabelTemplate addCustomLink = new LinkLabelTemplate("Add Text");
        private LinkLabelTemplate clearLink = new LinkLabelTemplate("Clear");
        private LinkLabelTemplate okLink = new LinkLabelTemplate("OK");
        private LinkLabelTemplate cancelLink = new LinkLabelTemplate("Cancel");

        /// <summary>
        /// Creates the editor.
        /// </summary>
        /// <param name="keywords">the keywords offered, e.g. "[Name]"</param>
        /// <param name="image">shown above the rule, e.g. an example; may be null</param>
        /// <param name="allowCustom">whether tokens other than the keywords are accepted</param>
        public ParsingRuleEditorForm(HashSet<string> keywords, Image image, bool allowCustom)
        {
            this.keywords = keywords;
            this.allowCustom = allowCustom;

            this.SuspendLayout();
            this.Size = new Size(520, 360);
            this.MinimumSize = new Size(360, 260);
            this.BackColor = Color.White;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.DialogResult = DialogResult.None;

            ruleBox.Delimiter = DELIMITER;
            ruleBox.Multiline = true;
            ruleBox.WordWrap = true;
            ruleBox.Height = 50;
            ruleBox.Dock = DockStyle.Top;
            ruleBox.AutoCompleteDataSource = keywords;
            ruleBox.TokenValidating += ruleBox_TokenValidating;

            keywordList.Dock = DockStyle.Fill;
            keywordList.SelectionMode = SelectionMode.MultiExtended;
            foreach (string keyword in keywords.OrderBy(x => x))
            {
                keywordList.Items.Add(new RadListDataItem(keyword, keyword));
            }
            keywordList.DoubleClick += addKeywordLink_Click;

            FlowLayoutPanel editPanel = new FlowLayoutPanel();
            editPanel.Dock = DockStyle.Bottom;
            editPanel.Height = 30;
            editPanel.Controls.Add(addKeywordLink);
            if (allowCustom)
            {
                customTextBox.Width = 120;
                editPanel.Controls.Add(customTextBox);
                editPanel.Controls.Add(addCustomLink);
            }
            editPanel.Controls.Add(clearLink);
            addKeywordLink.Click += addKeywordLink_Click;
            addCustomLink.Click += addCustomLink_Click;
            clearLink.Click += clearLink_Click;

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 30;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Controls.Add(cancelLink);
            buttonPanel.Controls.Add(okLink);
            okLink.Click += okLink_Click;
            cancelLink.Click += cancelLink_Click;

            Panel content = new Panel();
            content.Dock = DockStyle.Fill;
            content.Padding = new Padding(5);
            // Docked controls are laid out from the last added, so the fill comes first.
            content.Controls.Add(keywordList);
            content.Controls.Add(editPanel);
            content.Controls.Add(ruleBox);
            if (image != null)
            {
                PictureBox picture = new PictureBox();
                picture.Image = image;
                picture.SizeMode = PictureBoxSizeMode.Zoom;
                picture.Height = Math.Min(image.Height, 100);
                picture.Dock = DockStyle.Top;
                content.Controls.Add(picture);
            }

            this.Controls.Add(content);
            this.Controls.Add(buttonPanel);
            this.ResumeLayout();
        }

        /// <summary>
        /// The rule as '$'-separated tokens, e.g. "[Year]$_$[Name]$".
        /// </summary>
        public string ParsingRuleString
        {
            get { return ruleBox.Text; }
            set { ruleBox.Text = value ?? ""; }
        }

        /// <summary>
        /// Appends a token and its delimiter to the rule.
        /// </summary>
        private void addToken(string token)
        {
            string rule = ruleBox.Text;
            if (rule.Length > 0 && !rule.EndsWith(DELIMITER.ToString()))
            {
                rule += DELIMITER;
            }
            ruleBox.Text = rule + token + DELIMITER;
        }

        private void ruleBox_TokenValidating(object sender, TokenValidatingEventArgs e)
        {
            if (!allowCustom && !keywords.Contains(e.Text))
            {
                RadMessageBox.Show(this, "'" + e.Text + "' is not a valid keyword", "Invalid Selection", MessageBoxButtons.OK, RadMessageIcon.Info);
                e.IsValidToken = false;
            }
        }

        private void addKeywordLink_Click(object sender, EventArgs e)
        {
            foreach (RadListDataItem item in keywordList.SelectedItems)
            {
                addToken(item.Text);
            }
        }

        /// <summary>
        /// Custom text cannot hold the delimiter, which would split it into several tokens.
        /// </summary>
        private void addCustomLink_Click(object sender, EventArgs e)
        {
            string text = customTextBox.Text.Replace(DELIMITER.ToString(), "");
            if (text.Length > 0)
            {
                addToken(text);
                customTextBox.Text = "";
            }
        }

        private void clearLink_Click(object sender, EventArgs e)
        {
            ruleBox.Text = "";
        }

        private void okLink_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelLink_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
