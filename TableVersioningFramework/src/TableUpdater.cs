using System.Collections.Generic;
using System.Linq;
using ReaderInterface;
using TableVersioningFramework.TableCommands;

namespace TableVersioningFramework
{
    /// <summary>
    /// A table whose changes are kept as commands: update turns a new state of the table into the
    /// commands that lead to it, and execute and undo move along such a history. The first row is
    /// the header. Rows are matched by their ID columns, so an update records changed rows rather
    /// than removing and adding them.
    /// </summary>
    public class TableUpdater
    {
        private const string KEYCOLUMN = "Key";
        private const string VALUECOLUMN = "Value";

        /// <summary>
        /// A row is never changed in place, so copies of the table can share rows.
        /// </summary>
        private List<string[]> rows;
        private string[] idColumns;
        private char separator = '\t';

        /// <summary>
        /// A table of separated lines (tabs), the first line the header.
        /// </summary>
        /// <param name="idColumns">The header names of the columns that identify a row together.</param>
        public TableUpdater(List<string> lines, string[] idColumns)
        {
            this.idColumns = idColumns != null ? idColumns : new string[0];
            this.rows = lines.Select(line => line.Split(this.separator)).ToList();
        }

        /// <summary>
        /// A two-column table of keys and values, one row per entry, identified by key.
        /// </summary>
        public TableUpdater(Dictionary<string, string> data)
        {
            this.idColumns = new string[] { KEYCOLUMN };
            this.rows = toRows(data);
        }

        private TableUpdater()
        {
        }

        /// <summary>
        /// Changes this table into the given lines and returns the commands that did it: the
        /// header is replaced if it differs, rows with the ID of an existing row replace that row,
        /// rows with a new ID are added at the end, and rows whose ID is gone are removed.
        /// </summary>
        /// <param name="separator">Separates the cells of the lines, from now on also in
        /// getTableReader.</param>
        /// <param name="updateWithoutRemove">Keeps rows whose ID is not in the lines.</param>
        /// <param name="newIdColumns">Replaces the ID columns if not null.</param>
        public List<ATableCommand> update(List<string> lines, char separator, bool updateWithoutRemove, string[] newIdColumns)
        {
            this.separator = separator;
            if (newIdColumns != null)
            {
                this.idColumns = newIdColumns;
            }
            return update(lines.Select(line => line.Split(separator)).ToList(), updateWithoutRemove);
        }

        /// <summary>
        /// Changes a key and value table into the given entries, see the other update.
        /// </summary>
        public List<ATableCommand> update(Dictionary<string, string> data)
        {
            return update(toRows(data), false);
        }

        /// <summary>
        /// Does the commands in their order.
        /// </summary>
        public void execute(List<ATableCommand> commands)
        {
            foreach (ATableCommand command in commands)
            {
                command.execute(this);
            }
        }

        /// <summary>
        /// Takes the commands back, last first; the table must be as executing them left it.
        /// </summary>
        public void undo(List<ATableCommand> commands)
        {
            for (int i = commands.Count - 1; i >= 0; i--)
            {
                commands[i].undo(this);
            }
        }

        /// <summary>
        /// A copy that changes independently of this table.
        /// </summary>
        public TableUpdater getDeepCopy()
        {
            TableUpdater copy = new TableUpdater();
            copy.rows = new List<string[]>(this.rows);
            copy.idColumns = (string[])this.idColumns.Clone();
            copy.separator = this.separator;
            return copy;
        }

        /// <summary>
        /// The entries of a key and value table.
        /// </summary>
        public Dictionary<string, string> getDataDictionary()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            for (int i = 1; i < this.rows.Count; i++)
            {
                string[] row = this.rows[i];
                data[row[0]] = row.Length > 1 ? row[1] : null;
            }
            return data;
        }

        /// <summary>
        /// Reads the table as it is now, header first, cells joined by the separator.
        /// </summary>
        public IReader getTableReader()
        {
            return new TableReader(new List<string[]>(this.rows), this.separator.ToString());
        }

        internal void insertRow(int index, string[] row)
        {
            this.rows.Insert(index, row);
        }

        internal void removeRow(int index)
        {
            this.rows.RemoveAt(index);
        }

        internal void setRow(int index, string[] row)
        {
            this.rows[index] = row;
        }

        private List<ATableCommand> update(List<string[]> newRows, bool updateWithoutRemove)
        {
            List<ATableCommand> commands = new List<ATableCommand>();
            if (this.rows.Count == 0)
            {
                foreach (string[] row in newRows)
                {
                    apply(new InsertRowCommand(this.rows.Count, row), commands);
                }
                return commands;
            }

            // Old rows are keyed by the old header, new rows by the new one. Rows sharing an ID
            // are matched in their order.
            int[] oldKeyColumns = getKeyColumns(this.rows[0]);
            Dictionary<string, Queue<int>> oldRowsByKey = new Dictionary<string, Queue<int>>();
            for (int i = 1; i < this.rows.Count; i++)
            {
                string key = getKey(this.rows[i], oldKeyColumns);
                Queue<int> indices;
                if (!oldRowsByKey.TryGetValue(key, out indices))
                {
                    indices = new Queue<int>();
                    oldRowsByKey[key] = indices;
                }
                indices.Enqueue(i);
            }

            bool[] matched = new bool[this.rows.Count];
            List<string[]> added = new List<string[]>();
            if (newRows.Count > 0)
            {
                if (!sameRow(this.rows[0], newRows[0]))
                {
                    apply(new ChangeRowCommand(0, this.rows[0], newRows[0]), commands);
                }
                int[] newKeyColumns = getKeyColumns(newRows[0]);
                for (int j = 1; j < newRows.Count; j++)
                {
                    Queue<int> indices;
                    if (oldRowsByKey.TryGetValue(getKey(newRows[j], newKeyColumns), out indices) && indices.Count > 0)
                    {
                        int i = indices.Dequeue();
                        matched[i] = true;
                        if (!sameRow(this.rows[i], newRows[j]))
                        {
                            apply(new ChangeRowCommand(i, this.rows[i], newRows[j]), commands);
                        }
                    }
                    else
                    {
                        added.Add(newRows[j]);
                    }
                }
            }

            if (!updateWithoutRemove)
            {
                // From the end, so the indices of the rows before stay valid.
                for (int i = matched.Length - 1; i >= 1; i--)
                {
                    if (!matched[i])
                    {
                        apply(new RemoveRowCommand(i, this.rows[i]), commands);
                    }
                }
            }
            foreach (string[] row in added)
            {
                apply(new InsertRowCommand(this.rows.Count, row), commands);
            }
            return commands;
        }

        private void apply(ATableCommand command, List<ATableCommand> commands)
        {
            command.execute(this);
            commands.Add(command);
        }

        /// <summary>
        /// The positions of the ID columns in the header, compared without enclosing quotes.
        /// </summary>
        private int[] getKeyColumns(string[] header)
        {
            List<int> positions = new List<int>();
            foreach (string idColumn in this.idColumns)
            {
                for (int i = 0; i < header.Length; i++)
                {
                    if (header[i] != null && header[i].Trim('"') == idColumn)
                    {
                        positions.Add(i);
                        break;
                    }
                }
            }
            return positions.ToArray();
        }

        /// <summary>
        /// The cells of the ID columns; the whole row if the header has none of them.
        /// </summary>
        private static string getKey(string[] row, int[] keyColumns)
        {
            if (keyColumns.Length == 0)
            {
                return string.Join("\u001F", row);
            }
            return string.Join("\u001F", keyColumns.Select(i => i < row.Length ? row[i] : ""));
        }

        private static bool sameRow(string[] a, string[] b)
        {
            return a.Length == b.Length && a.SequenceEqual(b);
        }

        private static List<string[]> toRows(Dictionary<string, string> data)
        {
            List<string[]> rows = new List<string[]>();
            rows.Add(new string[] { KEYCOLUMN, VALUECOLUMN });
            if (data != null)
            {
                foreach (KeyValuePair<string, string> entry in data)
                {
                    rows.Add(new string[] { entry.Key, entry.Value });
                }
            }
            return rows;
        }
    }
}
