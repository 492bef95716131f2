/*
 * Extends SequenceDigest so that each peptide it records also gets the annotations of its source
 * protein sequence, stored in PepSeqAnnotation as peptide sequence to annotation type to a set of
 * ids. The base calls doStoreAdditionalInformation once per peptide, right after storing its
 * protein id, and passes the protein sequence. That sequence is looked up in the inherited
 * Sequences table, and sequences absent from it add nothing.
 */
using FragLib.Digest.Modifications;
using FragLib.TransferObjects;
using System.Collections.Generic;

namespace FragLib.Digest
{
    public class PtpCheckDigest : SequenceDigest
    {
        private Dictionary<string, Dictionary<string, HashSet<string>>> _pepSeqAnnotation = new Dictionary<string, Dictionary<string, HashSet<string>>>();

        public Dictionary<string, Dictionary<string, HashSet<string>>> PepSeqAnnotation
        {
            get { return _pepSeqAnnotation;  }
        }

        public PtpCheckDigest(DigestOptions options, List<string> referencePeptides = null) : base(options, referencePeptides)
        {
        }
        protected override void doStoreAdditionalInformation(string pepSequence, ref string proteinSequence)
        {
            // We ll get the peptide sequence here instead of the id!
            if (Sequences.ContainsKey(proteinSequence))
            {
                foreach (KeyValuePair<string, HashSet<string>> curAnnotation in Sequences[proteinSequence])
                {
                     addPepSeqAnnotation(ref pepSequence, curAnnotation.Value, curAnnotation.Key);
                }
            }
        }

        /// <summary>
        /// Each pair from Sequences maps an id to its types, so the data is inverted: types T1 and
        /// T2 for id P1 on peptide AK give AK -&gt; {T1: {P1}, T2: {P1}}. An empty type set adds no
        /// entry at all, and all keys and ids are interned so repeated strings share one instance.
        /// </summary>
        private void addPepSeqAnnotation(ref string pepSeq, HashSet<string> idTypes, string id)
        {
            Dictionary<string, HashSet<string>> val;
            HashSet<string> ids;
            foreach(string curType in idTypes)
            {
                val = null;
                if (_pepSeqAnnotation.TryGetValue(pepSeq, out val))
                {
                    if (val.ContainsKey(curType))
                    {
                        val[curType].Add(string.Intern(id));
                    }
                    else
                    {
                        ids = new HashSet<string>();
                        ids.Add(string.Intern(id));
                        val.Add(string.Intern(curType), ids);
                    }
                }
                else
                {
                    ids = new HashSet<string>();
                    ids.Add(string.Intern(id));
                    val = new Dictionary<string, HashSet<string>>();
                    val.Add(string.Intern(curType), ids);
                    _pepSeqAnnotation.Add(string.Intern(pepSeq), val);
                }
            }
        }
    }
}
