using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProteomicsTools.Parser.CustomModificationParsing
{
    /// <summary>
    /// Shows the modified sequences that could not be read. Every such sequence is excluded from
    /// the import unless the user unchecks it, which AllowContinue permits; Cancel drops the
    /// import.
    /// </summary>
    public class ParsingErrorDialog : Form
    {
        private readonly Label summaryLabel = new Label();
        private readonly CheckedListBox errorList = new CheckedListBox();
        private readonly Button continueButton = new Button();
        private readonly Button cancelButton = new Button();
        private readonly List<ParsingError> fatalErrors;

        public ParsingErrorDialog(List<ParsingError> parsingErrors)
        {
            // Only fatal errors are listed. Non-fatal ones passed in are not shown.
            fatalErrors = parsingErrors.Where(x => x.isFatal).ToList();
            Text = "Unreadable modified sequences";
            Size = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;

            summaryLabel.Dock = DockStyle.Top;
            summaryLabel.Height = 36;
            errorList.Dock = DockStyle.Fill;
            errorList.CheckOnClick = true;
            foreach (ParsingError error in fatalErrors)
            {
                // Every item starts checked, so by default each unreadable sequence is excluded.
                errorList.Items.Add(error, true);
            }

            continueButton.Text = "Continue";
            continueButton.DialogResult = DialogResult.OK;
            continueButton.Dock = DockStyle.Right;
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Dock = DockStyle.Right;
            Panel buttonPanel = new Panel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 28;
            buttonPanel.Controls.Add(continueButton);
            buttonPanel.Controls.Add(cancelButton);

            // errorList is added first, so under WinForms docking its Fill takes only the space
            // left by the label and the button panel.
            Controls.Add(errorList);
            Controls.Add(summaryLabel);
            Controls.Add(buttonPanel);
            AcceptButton = continueButton;
            CancelButton = cancelButton;
            // This is set after the items are added. A later false re-checks all of them.
            AllowContinue = true;
        }

        /// <summary>
        /// Whether a sequence that could not be read may stay in the import; otherwise each is
        /// excluded.
        /// </summary>
        public bool AllowContinue
        {
            get { return errorList.Enabled; }
            set
            {
                errorList.Enabled = value;
                // The loop runs only when value is false and forces every item checked. Setting
                // true leaves the checks as they are.
                for (int i = 0; i < errorList.Items.Count && !value; i++)
                {
                    errorList.SetItemChecked(i, true);
                }
            }
        }

        public int TotalNrOfSequencesParsed
        {
            set
            {
                // This is write-only; the summary stays empty until a caller sets it.
                summaryLabel.Text = fatalErrors.Count + " of " + value + " modified sequences could not be read. The checked ones are left out of the import.";
            }
        }

        /// <summary>
        /// The checked sequences.
        /// </summary>
        public HashSet<string> SequencesToExclude
        {
            // Sequences are collapsed to a set, so duplicate errors for one sequence give one
            // entry.
            get { return new HashSet<string>(errorList.CheckedItems.Cast<ParsingError>().Select(x => x.Sequence)); }
        }
    }
}
