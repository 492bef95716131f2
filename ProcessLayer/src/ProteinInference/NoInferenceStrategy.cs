/*
 * Inference strategy that leaves the experiment untouched, always reports success and needs no
 * FASTA selection.
 */
namespace ProcessLayer.ProteinInference
{
    using Genesis.TransferObjects;

    public class NoInferenceStrategy : AProteinInferenceStrategy
    {
        public override string getName()
        {
            return "No protein inference";
        }

        public override bool perform(Experiment exp)
        {
            return true;
        }

        public override bool requiresFastaSelection()
        {
            return false;
        }
    }
}
