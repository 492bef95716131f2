using System;

namespace DataImportGridNS
{
    /// <summary>
    /// Maps the column names of an imported table to known names: keywords[i] is a known name
    /// and synonymes[i] the spellings that stand for it.
    /// </summary>
    public abstract class SynonymeHandler
    {
        protected string[] keywords;
        protected string[][] synonymes;

        /// <summary>
        /// The known name a column name stands for, matched without regard to case or surrounding
        /// blanks; the first keyword that matches wins. Null for an unknown name.
        /// </summary>
        public string parse(string column)
        {
            string name = column.Trim();
            for (int i = 0; i < keywords.Length; i++)
            {
                if (string.Equals(keywords[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return keywords[i];
                }
                foreach (string synonyme in synonymes[i])
                {
                    if (string.Equals(synonyme, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return keywords[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The known names, each standing for its synonyms.
        /// </summary>
        public string[] getDefaultKeywords()
        {
            return keywords;
        }
    }
}
