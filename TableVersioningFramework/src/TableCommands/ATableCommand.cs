using System;
using System.Collections.Generic;
using System.Text;

namespace TableVersioningFramework.TableCommands
{
    /// <summary>
    /// One change to a TableUpdater's rows that can be done and undone, and saved as one line of
    /// text. A table's history is the list of these; its versions are positions in that list.
    /// </summary>
    public abstract class ATableCommand
    {
        private const char FIELDSEPARATOR = '\t';

        /// <summary>
        /// Applies the change to the table.
        /// </summary>
        internal abstract void execute(TableUpdater table);

        /// <summary>
        /// Takes the change back; the table must be as execute left it.
        /// </summary>
        internal abstract void undo(TableUpdater table);

        /// <summary>
        /// The command as one line without line breaks, which Parse reads back.
        /// </summary>
        public abstract string Serialize();

        /// <summary>
        /// Reads a line that Serialize wrote.
        /// </summary>
        public static ATableCommand Parse(string line)
        {
            string[] fields = line.Split(FIELDSEPARATOR);
            int position = 1;
            int index = int.Parse(fields[position++]);
            switch (fields[0])
            {
                case InsertRowCommand.NAME:
                    return new InsertRowCommand(index, readRow(fields, ref position));
                case RemoveRowCommand.NAME:
                    return new RemoveRowCommand(index, readRow(fields, ref position));
                case ChangeRowCommand.NAME:
                    string[] oldRow = readRow(fields, ref position);
                    return new ChangeRowCommand(index, oldRow, readRow(fields, ref position));
                default:
                    throw new FormatException("Unknown table command: " + fields[0]);
            }
        }

        /// <summary>
        /// The command name, the row index, then each row as its cell count and cells.
        /// </summary>
        protected static string serialize(string name, int index, params string[][] rows)
        {
            StringBuilder line = new StringBuilder();
            line.Append(name).Append(FIELDSEPARATOR).Append(index);
            foreach (string[] row in rows)
            {
                line.Append(FIELDSEPARATOR).Append(row.Length);
                foreach (string cell in row)
                {
                    line.Append(FIELDSEPARATOR).Append(encode(cell));
                }
            }
            return line.ToString();
        }

        private static string[] readRow(string[] fields, ref int position)
        {
            string[] row = new string[int.Parse(fields[position++])];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = decode(fields[position++]);
            }
            return row;
        }

        /// <summary>
        /// Escapes backslashes, tabs and line breaks; null becomes \0.
        /// </summary>
        private static string encode(string cell)
        {
            if (cell == null)
            {
                return "\\0";
            }
            return cell.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string decode(string field)
        {
            if (field == "\\0")
            {
                return null;
            }
            StringBuilder cell = new StringBuilder(field.Length);
            for (int i = 0; i < field.Length; i++)
            {
                char c = field[i];
                if (c == '\\' && i + 1 < field.Length)
                {
                    i++;
                    switch (field[i])
                    {
                        case 't':
                            c = '\t';
                            break;
                        case 'n':
                            c = '\n';
                            break;
                        case 'r':
                            c = '\r';
                            break;
                        default:
                            c = field[i];
                            break;
                    }
                }
                cell.Append(c);
            }
            return cell.ToString();
        }
    }
}
