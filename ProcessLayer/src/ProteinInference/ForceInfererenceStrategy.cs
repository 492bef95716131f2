/*
 * Protein inference driven by user-set properties rather than the experiment's stored digest
 * settings. The digest rule property lists enzyme names and is kept in step with the enzyme
 * database through the DBChanged event. perform turns the selected names into enzymes and works
 * out a missed-cleavage limit. It then replaces the experiment's DigestOptions with one identical
 * entry per managed FASTA file and runs the base inference with the multi-group flag.
 */
namespace ProcessLayer.ProteinInference
{
    using Digestion;
    using Digestion.Enzyme;
    using Genesis.TransferObjects;
    using MessageLoggerNS;
    using ProteomicsTools.TransferObjects;
    using PropertiesManagerNS;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ForceInfererenceStrategy : AProteinInferenceStrategy
    {
        private readonly EnumProperty digestType = new EnumProperty(DigestionMode.TRYPTIC, "Digest Type", "");
        private readonly BoolProperty toggleM = new BoolProperty(true, "Toggle N-Terminal M");
        private readonly BoolProperty buildGroupOfGroups = new BoolProperty(false, "Multi Protein Group Assignment", "Split peptides with multiple group assignments\n" +
            "Example: A peptide with protein-id \"E9PAV3;Q13765|C9JLW8\" will be shared between the two protein groups \"E9PAV3;Q13765\" and \"C9JLW8\".", EnvironmentVariables.SoftwareVersionType.MULTI_GROUP);
        /// <summary>
        /// Choices come from the enzyme names known when the instance is created; later changes
        /// arrive through the DBChanged handler.
        /// </summary>
        private readonly StringMultiSelectProperty digestRule = new StringMultiSelectProperty(new string[] { EnzymeManager.TRYPSINP_KEY }, "Digest Rule", "", EnzymeManager.getInstance().getAllEnzymeNames());

        public ForceInfererenceStrategy()
        {
            EnzymeManager.getInstance().DBChanged += new EventHandler<string[]>(ForceInferenceStrategy_DBChanged);
        }

        void ForceInferenceStrategy_DBChanged(object sender, string[] e)
        {
            // The choice list is replaced wholesale by the new names, then updateChoices is called
            // so the property picks up the change.
            digestRule.getChoices().Clear();
            digestRule.getChoices().AddRange(e);
            digestRule.updateChoices();
        }

        public override string getName()
        {
            return "Force";
        }

        public override bool perform(Experiment e)
        {
            try
            {
                object[] enzymeStrings = digestRule.get();
                List<IEnzyme> enzymes = new List<IEnzyme>();
                // Entries that are not strings, or that do not resolve to a known enzyme, are
                // skipped, so an empty selection yields an empty enzyme list.
                foreach (object o in enzymeStrings)
                {
                    if (o is string)
                    {
                        IEnzyme enzyme = EnzymeManager.getInstance().getEnzyme((string)o);
                        if (enzyme != null)
                            enzymes.Add(enzyme);
                    }
                }
                Dictionary<string, List<Precursor>> stripped2Precursors = e.groupPrecursorsByStrippedSequence();
                // Limits come from e[0]. Example: a limit of 2 there and 3 from
                // determineMissedCleavages gives 3.
                int missedCleavage = Math.Max(e[0].MaxMissedCleavage, determineMissedCleavages(e, enzymes, stripped2Precursors));
                DigestOptions[] options = new DigestOptions[e.ManagedFastaFiles.Count];
                for (int i = 0; i < e.ManagedFastaFiles.Count; i++)
                {
                    options[i] = new DigestOptions(enzymes, (DigestionMode)digestType.get(), missedCleavage, e[0].MinPeptideLength, e[0].MaxPeptideLength, toggleM.get());
                }
                // DigestOptions are replaced before inference runs, so they change even when there
                // are no precursors or the inference fails.
                e.DigestOptions = options;
                if (stripped2Precursors.Count > 0)
                    return perform(stripped2Precursors, e.ManagedFastaFiles.ToArray(), options, e,buildGroupOfGroups.get());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            // Reached when there are no precursors, or after any exception, whose stack trace goes
            // to the console.
            return false;
        }

        public override bool requiresFastaSelection()
        {
            return true;
        }
    }
}
