using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QualityControl.QcPanels
{
    public class QcKitPeptide : CustomDataStructures.BindableDictionary
    {
        public static readonly string CMID_CHARGE_ATTRIBUTE_KEY = "PeptideId";
        public static readonly string SELECTED_ATTRIBUTE_KEY = "Selected";
        public static readonly string EXTERNAL_ID_ATTRIBUTE_KEY = "MID";
        public static readonly string EXTERNAL_LABEL = "PeptideLabel";

        /// <summary>
        /// Matches any bracketed segment such as "[x]", which getStrippedSequence removes.
        /// </summary>
        protected static Regex cmidRegex = new Regex(@"\[[^\]]+\]", RegexOptions.Compiled);
        private string strippedSequence = null;
        private List<string> userColumns = new List<string>();

        public QcKitPeptide(string id, bool selected = true)
        {
            this[SELECTED_ATTRIBUTE_KEY] = selected;
            this[CMID_CHARGE_ATTRIBUTE_KEY] = id;
        }
        /// <summary>
        /// Casts the stored value, so Selected must still hold a bool.
        /// </summary>
        public bool Selected { get { return (bool)this[SELECTED_ATTRIBUTE_KEY]; } }

        /// <summary>
        /// Adds an attribute in this QcPeptide if the current key is not already defined in this Peptide.
        /// </summary>
        /// <returns>indicates whether the key value pair was added. false otherwise</returns>
        public bool tryAddAttribute(string key, string value)
        {
            // Existing keys, including PeptideId and Selected, are never replaced through this
            // method.
            if (!ContainsKey(key))
            {
                this[key] = value;
                userColumns.Add(key);
                return true;
            }
            return false;
        }

        public string getID()
        {
            return this[CMID_CHARGE_ATTRIBUTE_KEY].ToString();
        }

        public void addPmid(string pmid)
        {
            // Overwrites any earlier MID and, unlike tryAddAttribute, does not add it to the user
            // columns.
            this[EXTERNAL_ID_ATTRIBUTE_KEY] = pmid;
        }

        public bool tryDeleteAttribute(string key)
        {
            if (this.ContainsKey(key))
            {
                this.Remove(key);
                // Keeps userColumns in step with the dictionary, so a deleted key is no longer
                // exported.
                userColumns.Remove(key);
                return true;
            }
            return false;
        }

        public string getExternalId()
        {
            if (this.ContainsKey(EXTERNAL_LABEL))
                return this[EXTERNAL_LABEL].ToString();
            if (this.ContainsKey(EXTERNAL_ID_ATTRIBUTE_KEY))
                return this[EXTERNAL_ID_ATTRIBUTE_KEY].ToString();
            return getStrippedSequence();
        }

        /// <summary>
        /// returns the user columns.
        /// </summary>
        public List<string> getUserColumns()
        {
            // Returns the live list, so changes made by the caller alter what export writes.
            return userColumns;
        }

        /// <summary>
        /// Example: "_AC[x]DK_.2" splits into "_AC[x]DK_" and charge "2", loses its underscores and
        /// the bracketed part, and gives "ACDK.2". An id with no dot or with several dots is
        /// cleaned whole, with no charge re-added. The result is cached after the first call.
        /// </summary>
        private string getStrippedSequence()
        {
            if (strippedSequence == null)
            {
                string seq = this[CMID_CHARGE_ATTRIBUTE_KEY].ToString();
                string charge = string.Empty;
                string[] seqCharge = seq.Split('.');
                if (seqCharge.Length == 2)
                {
                    seq = seqCharge[0];
                    charge = seqCharge[1];
                }
                strippedSequence = seq.Replace("_", "");
                MatchCollection mc = cmidRegex.Matches(strippedSequence);
                foreach (Match m in mc)
                {
                    if (m.Success)
                    {
                        string r = m.Value;
                        strippedSequence = strippedSequence.Replace(r, ""); ;
                    }
                }
                if (!String.IsNullOrEmpty(charge))
                    strippedSequence = strippedSequence + "." + charge;
                return strippedSequence;
            }
            return strippedSequence;
        }
    }
}
