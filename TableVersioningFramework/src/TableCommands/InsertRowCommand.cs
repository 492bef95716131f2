/*
 * Undo removes the row at the same index, so it relies on the inserted row still being there.
 * Serialize writes the index and the single row, which Parse turns back into an InsertRowCommand.
 */
namespace TableVersioningFramework.TableCommands
{
    /// <summary>
    /// Inserts a row at an index.
    /// </summary>
    public class InsertRowCommand : ATableCommand
    {
        internal const string NAME = "INSERT";

        private readonly int index;
        private readonly string[] row;

        internal InsertRowCommand(int index, string[] row)
        {
            this.index = index;
            this.row = row;
        }

        internal override void execute(TableUpdater table)
        {
            table.insertRow(this.index, this.row);
        }

        internal override void undo(TableUpdater table)
        {
            table.removeRow(this.index);
        }

        public override string Serialize()
        {
            return serialize(NAME, this.index, this.row);
        }
    }
}
