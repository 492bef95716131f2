/*
 * Puts a new row in place of the one at an index and keeps both rows, so undo writes the old
 * values back at the same index.
 */
namespace TableVersioningFramework.TableCommands
{
    /// <summary>
    /// Replaces the row at an index, e.g. the header (index 0) or a row whose values changed.
    /// </summary>
    public class ChangeRowCommand : ATableCommand
    {
        internal const string NAME = "CHANGE";

        private readonly int index;
        private readonly string[] oldRow;
        private readonly string[] newRow;

        internal ChangeRowCommand(int index, string[] oldRow, string[] newRow)
        {
            this.index = index;
            this.oldRow = oldRow;
            this.newRow = newRow;
        }

        internal override void execute(TableUpdater table)
        {
            table.setRow(this.index, this.newRow);
        }

        internal override void undo(TableUpdater table)
        {
            table.setRow(this.index, this.oldRow);
        }

        public override string Serialize()
        {
            // The old row must come first, because Parse reads oldRow before newRow; if this order
            // changed, a reloaded command would execute and undo the wrong way round.
            return serialize(NAME, this.index, this.oldRow, this.newRow);
        }
    }
}
