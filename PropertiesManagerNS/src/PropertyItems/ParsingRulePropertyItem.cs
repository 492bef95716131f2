/*
 * ParsingRulePropertyItem shows a StringParsingRuleProperty in a read-only token box. Clicking it
 * opens ParsingRuleEditorForm, seeded with keywords from the property's choices and those already
 * in the rule text. On OK, the edited rule is stored and the box is refilled from the property.
 * Tokens that match KEYWORDREGEX are shaded grey. Other tokens are white and cannot be removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvironmentVariables;
using ProteomicssGuiTemplate.RuleEditor;
using System.Drawing;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using System.Linq;

namespace PropertiesManagerNS.PropertyItems
{
    public class ParsingRulePropertyItem : AbstractPropertyItem
    {
        private StringParsingRuleProperty prop;

        /// <summary>
        /// Tokens are split on the property's DELIMITER, so the box tokenizes exactly as the stored
        /// rule string does.
        /// </summary>
        public RadAutoCompleteBox parsingRuleEditor = new RadAutoCompleteBox();
        private static Color TOKENCOLOR = Color.FromArgb(240, 240, 240);

        public ParsingRulePropertyItem(ref StringParsingRuleProperty prop, SoftwareVersionType softwareVersion, Boolean editable, String sortingKey) : base(prop.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.prop = prop;
            parsingRuleEditor.Delimiter = StringParsingRuleProperty.DELIMITER;
            parsingRuleEditor.TextBlockFormatting += new TextBlockFormattingEventHandler(parsingRuleEditor_TextBlockFormatting);
            parsingRuleEditor.Text = prop.get().ToString();
            // Read-only, so the rule changes only through the editor dialog.
            parsingRuleEditor.IsReadOnly = true;

            parsingRuleEditor.Click += parsingRuleEditor_Click;
        }

        public override Control getControlElement()
        {
            return parsingRuleEditor;
        }

        public override object get()
        {
            return prop.get();
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            Boolean visible = prop.show(softwareVersion);
            return visible;
        }

        public override bool enabled(SoftwareVersionType softwareVersion)
        {
            return prop.show(softwareVersion);
        }

        public override void Dispose()
        {
            parsingRuleEditor.Dispose();
        }

        private void parsingRuleEditor_Click(object sender, EventArgs e)
        {
            // No image is passed. AllowCustomToken controls whether the dialog accepts tokens
            // outside the keyword set.
            ParsingRuleEditorForm dlg = new ParsingRuleEditorForm(getAllKeywords(), (Image)null, prop.AllowCustomToken);
            // The dialog takes its icon from the form hosting the box.
            dlg.Icon = this.parsingRuleEditor.FindForm().Icon;
            dlg.Text = "Parsing Rule Editor";
            dlg.ShowInTaskbar = false;
            dlg.ParsingRuleString = this.parsingRuleEditor.Text;
            
            dlg.StartPosition = FormStartPosition.CenterParent;
            Form owner = this.parsingRuleEditor.FindForm();
            if (dlg.ShowDialog(owner) == DialogResult.OK)
            {
                prop.set(dlg.ParsingRuleString);
                // The text is read back from the property after set, so it shows what was actually
                // stored.
                parsingRuleEditor.Text = prop.get().ToString();
            }
        }

        private HashSet<String> getAllKeywords()
        {
            // The HashSet merges choice strings with keywords already used in the text and drops
            // duplicates.
            HashSet<String> s = new HashSet<string>(prop.getChoices().Select(x => x.ToString()));
            s.UnionWith(StringParsingRuleProperty.getAllKeywords(this.parsingRuleEditor.Text, this.parsingRuleEditor.Delimiter));
            return s;
        }

        private void parsingRuleEditor_TextBlockFormatting(object sender, TextBlockFormattingEventArgs e)
        {
            TokenizedTextBlockElement tbe = e.TextBlock as TokenizedTextBlockElement;
			if (tbe != null)
			{
				tbe.ElementSpacing = 1;
				if (!StringParsingRuleProperty.KEYWORDREGEX.IsMatch(tbe.Item.Text))
				{
					tbe.BackColor = Color.White;
					tbe.GradientStyle = Telerik.WinControls.GradientStyles.Solid;
					// Only non-keyword tokens are locked against removal. Keyword tokens keep the
					// default setting.
					tbe.AllowRemove = false;
				}
				else
				{
					tbe.BackColor = TOKENCOLOR;
					tbe.GradientStyle = Telerik.WinControls.GradientStyles.Solid;
				}
			}
        }
    }
}
