/*
 * Sets the proteotypic flag on the precursors of each digested peptide, based on how many distinct
 * protein sequences the peptide maps to. The constructor receives a dictionary from stripped
 * peptide sequence to precursors. AddPeptideInDigest looks peptides up in that dictionary and
 * writes the flag into each precursor's metadata. Close empties the dictionary, so any
 * AddPeptideInDigest call made after it finds no peptide and changes nothing. The other interface
 * members do nothing in this class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using EnvironmentVariables;
using Genesis.TransferObjects;
using FragLib.Digest;
using FragLib.Proteotypicity;
using MessageLoggerNS;
using ObserverLib;
using System.Collections;
using GenesisEnvironmentUtil;
using System.Data.SQLite;


namespace ProcessLayer.Pipeline.ExperimentProcesses.PTPChecking.PtpCheckStrategy
{
    /// <summary>
    /// Calculates Proteotypicity for a given experiment
    /// </summary>
    public class SimplePeptidePtpCheckStrategy : IPtpCheckResult
    {
        private Dictionary<string, List<Precursor>> strippedSeqDict;
        private SequenceDigest myDigest;
        private HashSet<string> contaminantFastaFileNames = new HashSet<string>();
        private Dictionary<string, string> contaminantFiles;
        private Experiment currExperiment;

        /// <summary>
        /// The dictionary and experiment are kept as given, so flags written later land on the
        /// caller's Precursor objects.
        /// </summary>
        public SimplePeptidePtpCheckStrategy(Experiment e, Dictionary<string, List<Precursor>> s, SequenceDigest d)
        {
            strippedSeqDict = s;
            myDigest = d;
            currExperiment = e;
        }

        public void setTypesForHeader(IEnumerable<string> types)
        {

        }

        /// <summary>
        /// Does nothing; this class needs no setup before AddPeptideInDigest.
        /// </summary>
        public void Open(string linePrefix = "")
        {
        }

        public void AddPeptideNotInDigest(string peptide, string linePrefix = "")
        {
        }

        /// <summary>
        /// No summary file is written by this class.
        /// </summary>
        public void writeSummary(string summaryFilePath)
        {

        }

        /// <summary>
        /// Proteotypic means the trimmed protein sequences form a single distinct value. Unknown
        /// peptides and empty or null protein lists leave the flag unchanged.
        /// </summary>
        public void AddPeptideInDigest(string qryPepSeq, Dictionary<string, List<string>> annotationSet, List<string> protSequences, string linePrefix = "")
        {
            List<Precursor> allPrecursors;
            // Both conditions must hold: a peptide missing from the dictionary, or a null or empty
            // list, leaves every flag as it was.
            if(strippedSeqDict.TryGetValue(qryPepSeq, out allPrecursors) && protSequences != null && protSequences.Count > 0)
            {
                HashSet<string> testTargUniquenes = new HashSet<string>();

                foreach (string ps in protSequences)
                {
                    // Trimming makes sequences that differ only in surrounding whitespace count
                    // once. Example: "ABC" and " ABC " give one entry, so the peptide is
                    // proteotypic, while "ABC" and "ABD" give two entries, so it is not.
                    testTargUniquenes.Add(ps.Trim());
                }

                foreach(Precursor precursor in allPrecursors)
                {
                    // The set size does not change inside this loop, so every precursor of the
                    // peptide gets the same flag.
                    if (testTargUniquenes.Count == 1)
                    {
                        precursor.PrecursorMeta.isProteoTypic = true;
                    }
                    else if (testTargUniquenes.Count > 1)
                    {
                        precursor.PrecursorMeta.isProteoTypic = false;
                    }
                }
            } 
        }

        /// <summary>
        /// Clears the dictionary passed in the constructor, which is a shared instance, not a copy.
        /// </summary>
        public void Close()
        {
            strippedSeqDict.Clear();
        }

    }
}
