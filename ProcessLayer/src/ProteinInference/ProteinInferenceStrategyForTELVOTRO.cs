/*
 * Protein inference that runs the base algorithm on precursors grouped by stripped sequence. It
 * uses the experiment's existing DigestOptions and managed FASTA files, with the final flag false
 * and no missed-cleavage step. Any exception is printed to the console as a stack trace and yields
 * false.
 */
namespace ProcessLayer.ProteinInference
{
    using System;
    using System.Collections.Generic;
    using Genesis.TransferObjects;
    using ProteomicsTools.TransferObjects;
    using MessageLoggerNS;
    using EnvironmentVariables;
    using Digestion;

    internal class ProteinInferenceStrategyForTELVOTRO : AProteinInferenceStrategy
    {
        public override string getName()
        {
            return "Protein inference";
        }
        public override bool perform(Experiment exp)
        {
            try
            {
                Dictionary<string, List<Precursor>> stripped2Precursors = exp.groupPrecursorsByStrippedSequence();
                return perform(stripped2Precursors, exp.ManagedFastaFiles.ToArray(), exp.DigestOptions, exp,false);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            return false;
        }

        public override bool requiresFastaSelection()
        {
            return false;
        }
    }
}
