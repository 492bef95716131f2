/*
 * Protein inference that reuses the experiment's own digest settings. It groups precursors by
 * stripped sequence, collects the enzymes of every DigestOptions entry and runs the
 * missed-cleavage check. It then passes everything to the base perform with the managed FASTA
 * files, the stored DigestOptions and the final flag set to true.
 */
namespace ProcessLayer.ProteinInference
{
    using Digestion;
    using Digestion.Enzyme;
    using Genesis.TransferObjects;
    using MessageLoggerNS;
    using ProteomicsTools.TransferObjects;
    using System.Collections.Generic;
    using System.Linq;

    public class AutomaticInferenceStrategy : AProteinInferenceStrategy
    {
        public override string getName()
        {
            return "Automatic Protein Inference";
        }

        public override bool perform(Experiment exp)
        {
            Dictionary<string, List<Precursor>> stripped2Precursors = exp.groupPrecursorsByStrippedSequence();
            List<IEnzyme> enzymes = new List<IEnzyme>();
            foreach (DigestOptions options in exp.DigestOptions)
            {
                // An enzyme listed in several options is added once per option.
                enzymes.AddRange(options.enzymes);
            }
            determineMissedCleavages(exp, enzymes, stripped2Precursors);
            // The final argument fills the same slot that ForceInfererenceStrategy takes from its
            // Multi Protein Group Assignment property.
            return perform(stripped2Precursors, exp.ManagedFastaFiles.ToArray(), exp.DigestOptions.ToArray(), exp, true);
        }

        public override bool requiresFastaSelection()
        {
            return false;
        }
    }
}
