/*
 * Holds one protein's accession, gene name, sequence, mass and decoy flag, all fixed at
 * construction; ToString shows only the accession.
 */
namespace FragLib.TransferObjects
{
    /// <summary>
    /// A protein handed to an enzyme. Two proteins are equal when accession and sequence match.
    /// </summary>
    public class Protein
    {
        public Protein(string accessionId, string geneName, string sequence, double mass, bool decoy)
        {
            AccessionId = accessionId;
            GeneName = geneName;
            Sequence = sequence;
            Mass = mass;
            Decoy = decoy;
        }

        public string AccessionId { get; private set; }

        public string GeneName { get; private set; }

        public string Sequence { get; private set; }

        public double Mass { get; private set; }

        public bool Decoy { get; private set; }

        public override bool Equals(object obj)
        {
            Protein other = obj as Protein;
            // Gene name, mass and decoy flag are ignored, so a decoy with the same accession and
            // sequence as a target equals it.
            return other != null && other.AccessionId == AccessionId && other.Sequence == Sequence;
        }

        public override int GetHashCode()
        {
            // A null field adds 0, which keeps hashing in step with Equals, where two null
            // accessions compare equal.
            return (AccessionId == null ? 0 : AccessionId.GetHashCode()) * 31 + (Sequence == null ? 0 : Sequence.GetHashCode());
        }

        public override string ToString()
        {
            return AccessionId;
        }
    }
}
