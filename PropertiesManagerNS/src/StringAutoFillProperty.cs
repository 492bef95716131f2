/*
 * Extends a string property with a text for when no value is given and a case-insensitive set of
 * suggested values. Neither is part of the text form: ToString is StringProperty's and parse
 * passes null for nullText. The suggestions must be supplied again through setPossibleChoices.
 */
using System;
using System.Collections.Generic;

namespace PropertiesManagerNS
{
    public class StringAutoFillProperty : StringProperty
    {
        // nulltext represents the default when nothing is provided - useful for constructing file names
        string nullText;
        /// <summary>
        /// OrdinalIgnoreCase makes "Data.csv" and "data.CSV" one entry.
        /// </summary>
        HashSet<string> possibleChoices = new HashSet<string>(StringComparer.OrdinalIgnoreCase); // generally these are used for file names, and they are case-insensitive

        public StringAutoFillProperty(string v, string name, string description = null, string nullText = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            this.nullText = nullText;
        }

        public void setPossibleChoices(IEnumerable<string> possibleChoices)
        {
            // Clearing before UnionWith replaces the set rather than adding to it; entries
            // differing only in case collapse to one.
            this.possibleChoices.Clear();
            this.possibleChoices.UnionWith(possibleChoices);
        }

        #region serialization
        /// <summary>
        /// This '$' hides the inherited '¦' DELIMITER within this class. getDelimiter hands it out,
        /// while the text form still uses '¦'.
        /// </summary>
        static readonly char DELIMITER = '$';

        internal static StringAutoFillProperty parse(string line)
        {
            try
            {
                string[] split = line.Split('¦');
                var version = parseVersion(split[3]);
                StringAutoFillProperty sp = new StringAutoFillProperty(split[0], split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], null, version, null);
                return sp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region getters/setters
        public string NullText
        {
            get
            {
                return nullText;
            }
        }

        public char getDelimiter()
        {
            return DELIMITER;
        }

        public HashSet<string> getPossibleChoices()
        {
            // Returns the live set, so a caller's changes affect this property.
            return possibleChoices;
        }

        public bool HasChoices
        {
            get
            {
                return (possibleChoices != null && possibleChoices.Count > 0);
            }
        }

        #endregion
        /// <summary>
        /// Takes over nullText after the base update; the suggestion set is left as it is.
        /// </summary>
        public override void update(IProperty newProp)
        {
            base.update(newProp);
            if (newProp is StringAutoFillProperty)
            {
                this.nullText = ((StringAutoFillProperty)newProp).nullText;
            }
        }
    }
}
