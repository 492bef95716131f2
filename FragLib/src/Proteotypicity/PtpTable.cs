/*
 * Holds a column-oriented table of values of type T for a list of peptides. Each header name owns
 * one column list, and each column holds one entry per peptide in peptide order. AddRow appends
 * one value to every column, and columns are read back by position or header name, with null for
 * an unknown one. Replacing the header resizes the column set to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FragLib.Proteotypicity
{
    public class PtpTable<T>
    {
        /// <summary>
        /// These defaults let the header-only constructor start with no peptides and then add one
        /// empty column per header name.
        /// </summary>
        private List<String> _header = new List<String>();
        private List<String> _peptides = new List<String>();
        private List<List<T>> _columns = new List<List<T>>();

        /// <summary>
        /// Requires non-empty inputs, one column per header name and one entry per peptide in each
        /// column. The lists are stored by reference, so later changes by the caller show up in the
        /// table.
        /// </summary>
        public PtpTable(List<String> header, List<String> peptides, List<List<T>> columns)
        {
            if (header == null || header.Count == 0)
            {
                throw new ArgumentException("Header must not be null or empty!", "header");
            }
            if (peptides == null || peptides.Count == 0)
            {
                throw new ArgumentException("Peptides must not be null or empty!", "peptides");
            }
            if (columns == null || columns.Count == 0)
            {
                throw new ArgumentException("Columns must not be null or empty!", "columns");
            }
            if (header.Count != columns.Count)
            {
                throw new ArgumentException("A column is required for each header value!");
            }
            foreach (List<T> column in columns)
            {
                if (column.Count != peptides.Count)
                {
                    throw new ArgumentException("A column entry (row) is required for each peptide!");
                }
            }
            _header = header;
            _peptides = peptides;
            _columns = columns;
        }
        /// <summary>
        /// Starts with no peptides and one empty column per header name, ready for AddRow.
        /// </summary>
        public PtpTable(List<String> header)
        {
            if (header == null || header.Count == 0)
            {
                throw new ArgumentException("Header must not be null or empty!", "header");
            }
            _header = header;
            initEmptyColumns();
        }

        private void initEmptyColumns()
        {
            for (int i = 0; i < _header.Count; i++) 
            {
                _columns.Add(new List<T>());
            }
        }

        public List<String> Header
        {
            get { return  _header; }
            set
            {
                // A null or empty header is ignored. Existing columns are kept, surplus ones are
                // dropped and missing ones get a default value per peptide, so 3 columns and a
                // 4-name header give 4.
                if (value != null && value.Count > 0)
                {
                    _header = value;
                    if (_header.Count != _columns.Count) // if initially constructed with a header, then this is redundant
                    {
                        while (_columns.Count > _header.Count)
                        {
                            _columns.RemoveAt(_columns.Count - 1);
                        }
                        while (_columns.Count < _header.Count)
                        {
                            _columns.Add(Enumerable.Repeat(default(T), _peptides.Count).ToList());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Both the value count and the peptide are checked before anything is appended, so a
        /// rejected row leaves the table unchanged. Values go to the columns in header order.
        /// </summary>
        public void AddRow(String peptide, List<T> rowValues)
        {
            if (rowValues == null || rowValues.Count != _header.Count())
            {
                throw new ArgumentException("Invalid number of items in row!");
            }
            if (peptide == null)
            {
                throw new ArgumentException("Peptide is null!");
            }
            _peptides.Add(peptide);
            for (int i = 0; i < rowValues.Count; i++)
            {
                _columns[i].Add(rowValues[i]);
            }
        }

        public List<string> Peptides
        {
            get
            {
                return _peptides;
            }
        }

        /// <summary>
        /// IndexOf gives -1 for an unknown name, which the index overload turns into null; with
        /// duplicate names the first one wins.
        /// </summary>
        public List<T> GetColumn(String header)
        {
            return GetColumn(_header.IndexOf(header));
        }
        public List<T> GetColumn(int headerIndex)
        {
            // Out-of-range indexes return null rather than throwing.
            if (headerIndex < 0 || headerIndex >= _header.Count)
            {
                return null;
            }
            return _columns[headerIndex];
        }

        /// <summary>
        /// The indexers delegate to GetColumn, so they also yield null for unknown columns and
        /// otherwise return the live column list.
        /// </summary>
        public List<T> this[int headerIndex]
        {
            get { return GetColumn(headerIndex); }
        }
        public List<T> this[String header]
        {
            get { return GetColumn(header); }
        }

    }
    
}
