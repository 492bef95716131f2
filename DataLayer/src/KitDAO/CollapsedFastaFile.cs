/*
 * Pairs a managed FASTA file with the digest options applied to it. Options added through
 * addDigestOption are skipped when SimpleEquals finds an equal one already present.
 */
using System.Collections.Generic;
using Digestion;
using ProteomicsTools.TransferObjects;
using Genesis.TransferObjects;



namespace DataLayer.KitDAO
{
    public class CollapsedFastaFile
    {
        public CollapsedFastaFile(ManagedFASTAFile fasta)
        {
            myDigestOptions = new List<DigestOptions>();
            myFasta = fasta;
        }

        public List<DigestOptions> myDigestOptions { get; set; }
        public ManagedFASTAFile myFasta { get; set; }

        /// <summary>
        /// Linear scan over the current list. An option equal to one already present is ignored, so
        /// the first occurrence keeps its position.
        /// </summary>
        internal void addDigestOption(DigestOptions newDigestOption)
        {
            foreach (DigestOptions digestOption in myDigestOptions)
            {
                if (digestOption.SimpleEquals(newDigestOption))
                {
                    return;
                }
            }
            myDigestOptions.Add(newDigestOption);
        }


    }




}
