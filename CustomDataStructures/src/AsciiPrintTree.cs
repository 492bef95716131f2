using System.Collections.Generic;
using System.Text;

namespace CustomDataStructures
{
    /// <summary>
    /// A tree of text lines that prints as plain text with ASCII branches, e.g. the settings of a
    /// profile for a log. A node can carry a checked state, printed as [x] or [ ].
    /// </summary>
    public class AsciiPrintTree
    {
        private readonly string text;
        private readonly bool? selected;

        public AsciiPrintTree(string text)
        {
            this.text = text;
            this.Nodes = new List<AsciiPrintTree>();
        }

        public AsciiPrintTree(string text, bool selected)
            : this(text)
        {
            this.selected = selected;
        }

        public List<AsciiPrintTree> Nodes { get; private set; }

        /// <summary>
        /// This node and everything below it, one line per node, e.g.
        /// <code>
        /// Settings
        /// +- Group
        /// |  +- name:   value
        /// |  \- choices
        /// |     +- [x] one
        /// |     \- [ ] two
        /// \- Other
        /// </code>
        /// </summary>
        /// <param name="withRoot">Whether the first line is this node's own; without it the
        /// lines start with its children.</param>
        public string Print(bool withRoot)
        {
            StringBuilder result = new StringBuilder();
            if (withRoot)
            {
                appendText(result);
            }
            printNodes(result, "");
            return result.ToString();
        }

        private void printNodes(StringBuilder result, string indent)
        {
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                bool last = i == this.Nodes.Count - 1;
                result.Append(indent);
                result.Append(last ? "\\- " : "+- ");
                this.Nodes[i].appendText(result);
                this.Nodes[i].printNodes(result, indent + (last ? "   " : "|  "));
            }
        }

        private void appendText(StringBuilder result)
        {
            if (this.selected.HasValue)
            {
                result.Append(this.selected.Value ? "[x] " : "[ ] ");
            }
            result.AppendLine(this.text);
        }
    }
}
