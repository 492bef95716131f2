/*
 * Builds a map from each peptide sequence to the ids of the protein sequences it was cut from. The
 * map is filled through doAddResult, and both GetPeptides and PepSeqToProtSeqIds expose the same
 * live dictionary. After each peptide's id is stored, doStoreAdditionalInformation runs as a hook
 * for subclasses.
 */
using FragLib.Digest.Modifications;
using FragLib.TransferObjects;
using System.Collections.Generic;

namespace FragLib.Digest
{
    public class SequenceDigest : AbstractSequenceBasedDigest<Dictionary<string, ICollection<uint>>>
    {
        private Dictionary<string, ICollection<uint>> _pepSeqsToProtSeqIds = new Dictionary<string, ICollection<uint>>();
        private bool useSet = false;

        public override Dictionary<string, ICollection<uint>> GetPeptides()
        {
            return _pepSeqsToProtSeqIds;
        }

        public Dictionary<string, ICollection<uint>> PepSeqToProtSeqIds
        {
            get { return _pepSeqsToProtSeqIds; }
        }

        public SequenceDigest(DigestOptions options, List<string> referencePeptides = null) : base(options, referencePeptides)
        {
            // With no semi-cleaved peptides and at most two missed cleavage sites, ids are kept in
            // a HashSet, so a repeated id is stored once. Otherwise a List keeps every addition,
            // duplicates included. Null options leave the List choice.
            if (options != null && !options.IncludeSemiCleavedPeptides && options.MaxMissedCleavageSites < 3)
            {
                useSet = true;
            }
        }

        protected override void doAddResult(HashSet<Peptide> peptides, ref uint proteinSequenceId, ref string proteinSequence)
        {
            string pepSeq;
            ICollection<uint> peptideAnnotations;
            foreach (Peptide curPebble in peptides)
            {
                pepSeq = curPebble.Sequence;
                peptideAnnotations = null;
                if (_pepSeqsToProtSeqIds.TryGetValue(pepSeq, out peptideAnnotations))
                {
                    peptideAnnotations.Add(proteinSequenceId);
                }
                else
                {
                    if (useSet)
                    {
                        peptideAnnotations = new HashSet<uint>();
                    }
                    else
                    {
                        peptideAnnotations = new List<uint>();
                    }
                    peptideAnnotations.Add(proteinSequenceId);
                    _pepSeqsToProtSeqIds.Add(pepSeq, peptideAnnotations);
                }
                // Runs for every peptide, including ones already in the map, so the hook sees each
                // peptide and protein pairing.
                doStoreAdditionalInformation(pepSeq, ref proteinSequence);
            }
        }

        protected virtual void doStoreAdditionalInformation(string pepSequence, ref string proteinSequenceId)
        {
            // Left empty on purpose (hook function for child classes)
        }
    }
}
