namespace FragLib.TransferObjects
{
    /// <summary>
    /// A digest product at one charge state. Two peptides are equal when sequence and charge match;
    /// Redundancy counts how often the digest produced the same one.
    /// </summary>
    public class Peptide
    {
        public Peptide(string sequence, double mh, ushort charge, bool isDecoy)
        {
            Sequence = sequence;
            MH = mh;
            Charge = charge;
            IsDecoy = isDecoy;
            Redundancy = 1;
        }

        public string Sequence { get; private set; }

        /// <summary>
        /// The mass at this charge state, as the digest options computed it.
        /// </summary>
        public double MH { get; private set; }

        public ushort Charge { get; private set; }

        public bool IsDecoy { get; private set; }

        public int Redundancy { get; private set; }

        public void AddRedundancy()
        {
            Redundancy++;
        }

        public override bool Equals(object obj)
        {
            Peptide other = obj as Peptide;
            return other != null && other.Charge == Charge && other.Sequence == Sequence;
        }

        public override int GetHashCode()
        {
            return (Sequence == null ? 0 : Sequence.GetHashCode()) * 31 + Charge;
        }

        public override string ToString()
        {
            return Sequence + " (" + Charge + "+)";
        }
    }
}
