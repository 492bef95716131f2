namespace TableVersioningFramework.TableCommands
{
    /// <summary>
    /// Removes the row at an index; it keeps the row to put it back on undo.
    /// </summary>
    public class RemoveRowCommand : ATableCommand
    {
        internal const string NAME = "REMOVE";

        private readonly int index;
        private readonly string[] row;

        internal RemoveRowCommand(int index, string[] row)
        {
            this.index = index;
            this.row = row;
        }

        internal override void execute(TableUpdater table)
        {
            table.removeRow(this.index);
        }

        internal override void undo(TableUpdater table)
        {
            table.insertRow(this.index, this.row);
        }

        public override string Serialize()
        {
            return serialize(NAME, this.index, this.row);
        }
    }
}
