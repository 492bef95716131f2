/*
 * Maps each CommonModification value to a new AminoAcidModification, building a fresh instance on
 * every call and returning null for any other value.
 */
namespace FragLib.Digest.Modifications
{
    public class ModificationFactory
    {
        public enum CommonModification
        {
            CARBAMIDOMETHYL_CYS,
            OXYDIZEDMETHIONINE_MET
        }

        public static AbstractModification getModification (CommonModification modification)
        {
            switch (modification)
            {
                case (CommonModification.CARBAMIDOMETHYL_CYS):
                    return new AminoAcidModification('C', "[+C2+H3+N+O]", ' ');

                case (CommonModification.OXYDIZEDMETHIONINE_MET):
                    // Passing false makes this a variable modification, limited by default to one
                    // per peptide, unlike the fixed one above.
                    return new AminoAcidModification('M', "[+O]", ' ', false);

                default:
                    return null;
            }
        }
    }
}
