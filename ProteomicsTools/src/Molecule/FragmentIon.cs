/*
 * Models one peptide fragment ion, with its identity, its computed m/z and optionally a matched
 * measured m/z and intensity. Mass is derived from Mz and Charge rather than stored. Equals and
 * GetHashCode use only position, charge, loss type and ion type. CompareTo and MzComparer order
 * ions by m/z, and PriorityComparerer orders them by ion type, then charge, then loss type. Two
 * static helpers count residues through a cmid string, skipping '_' and bracketed modifications,
 * to find where an ion's fragment ends and cut out its prefix or suffix.
 */
using FragLib.TransferObjects;
using System;

namespace ProteomicsTools.Molecule
{
    public class FragmentIon : IComparable<FragmentIon>, IFragmentIon
    {
        public UInt16 Position { get; set; }
        public UInt16 Charge { get; set; }
        public double Mz { get; set; }
        /// <summary>
        /// Mz times Charge, so Mz 500.25 at charge 2 gives 1000.5.
        /// </summary>
        public double Mass { get { return Mz * Charge; } }

        public LossType LossType { get; set; }
        public IonTypes Type { get; set; }
        public float MeasuredMz { get; set; }
        public float MeasuredIntensity { get; set; }

        public FragmentIon()
        {
        }

        public String getFragmentIonID() { return Type + Position.ToString() + ", " + Charge.ToString() + "+,  -" + LossType; }
        public FragmentIon(IonTypes ionType, int position, double mz, UInt16 charge, LossType lossType)
        {
            Type = ionType;
            // In an unchecked context the cast wraps values outside 0 to 65535 instead of
            // throwing.
            Position = (UInt16)position;
            LossType = lossType;
            Mz = mz;
            Charge = charge;
        }

        /// <summary>
        /// Unlike the parameterised constructor, the copy also carries the measured m/z and
        /// intensity.
        /// </summary>
        public FragmentIon copy()
        {
            return new FragmentIon()
            {
                Type = Type,
                Position = Position,
                LossType = LossType,
                Mz = Mz,
                Charge = Charge,
                MeasuredMz = MeasuredMz,
                MeasuredIntensity = MeasuredIntensity
            };
        }

        public override string ToString()
        {
            return Type + Position.ToString() + " m/z=" + Mz.ToString() + ", " + Charge.ToString() + "+,  -" + LossType;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (obj is FragmentIon)
            {
                FragmentIon frag = (FragmentIon)obj;
                // Mz and the measured values are ignored, so two ions that differ only in m/z are
                // equal.
                return (frag.Position == Position && frag.Charge == Charge && frag.LossType.Equals(LossType) && frag.Type.Equals(Type));
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the same four fields that Equals compares, so equal ions always hash alike;
            // overflow wraps in an unchecked context.
            int hash = 13;
            hash = (hash * 7) + Position.GetHashCode();
            hash = (hash * 7) + Charge.GetHashCode();
            hash = (hash * 7) + LossType.GetHashCode();
            hash = (hash * 7) + Type.GetHashCode();
            return hash;
        }

        public int ChargeComparer(FragmentIon f2)
        {
            return Charge.CompareTo(f2.Charge);
        }
        public int IonTypeComparer(FragmentIon f2)
        {
            // CTerm sorts first and NTerm second; any two other differing types tie at 0. For
            // example, CTermWater against NTerm returns 1, which puts NTerm first.
            if (Type == f2.Type) return 0;
            if (Type == IonTypes.CTerm) return -1;
            if (f2.Type == IonTypes.CTerm) return 1;
            if (Type == IonTypes.NTerm) return -1;
            if (f2.Type == IonTypes.NTerm) return 1;
            return 0;
        }
        public int LossTypeComparer(FragmentIon f2)
        {
            // Equality uses the whole LossType, but precedence looks only at CommonLossType:
            // NoLossType first, PhosphorylatedDehydrated next, and the rest tie.
            if (LossType == f2.LossType) return 0;
            if (LossType.CommonLossType == CommonLossTypes.NoLossType) return -1;
            if (f2.LossType.CommonLossType == CommonLossTypes.NoLossType) return 1;
            if (LossType.CommonLossType == CommonLossTypes.PhosphorylatedDehydrated) return -1;
            if (f2.LossType.CommonLossType == CommonLossTypes.PhosphorylatedDehydrated) return 1;
            return 0;
        }
        public static Comparison<FragmentIon> MzComparer = new Comparison<FragmentIon>((FragmentIon f1, FragmentIon f2) =>
        {
            return f1.Mz.CompareTo(f2.Mz);
        });
        public static Comparison<FragmentIon> PriorityComparerer = new Comparison<FragmentIon>((FragmentIon f1, FragmentIon f2) =>
        {
            int val = f1.IonTypeComparer(f2);
            if (val == 0)
            {
                val = f1.ChargeComparer(f2);
                if (val == 0)
                {
                    val = f1.LossTypeComparer(f2);
                }
            }
            return val;
        });

        /// <summary>
        /// Orders by m/z alone, so ions that Equals treats as the same can sort apart.
        /// </summary>
        public int CompareTo(FragmentIon other)
        {
            int val = Mz.CompareTo(other.Mz);
            return val;
        }

        public static String getFragmentSubString(String cmid, FragmentIon ion)
        {
            int val = getFragmentCmidSplitPosition(cmid, ion);
            if (val >= 0)
            {
                // C-terminal types keep the suffix from the split index on. Other types keep the
                // text up to and including it, with the residue's bracketed modification. Returns
                // null when no split is found.
                if (ion.Type == IonTypes.CTermRadical || ion.Type == IonTypes.CTerm || ion.Type == IonTypes.CTermWater)
                    return cmid.Substring(val, cmid.Length - val);
                else
                {
                    // Example: "AC[57]DE" with a non-C-terminal ion at position 2 splits at index
                    // 1, and end moves past the ']' at 5 to 6, giving "AC[57]". If there is no
                    // closing bracket, IndexOf returns -1 and the result is empty.
                    int end = val + 1;
                    if (end < cmid.Length && cmid[end] == '[')
                        end = cmid.IndexOf(']', end) + 1;
                    return cmid.Substring(0, end);
                }
            }
            return null;
        }
        public static int getFragmentCmidSplitPosition(String cmid, FragmentIon ion)
        {
            IonTypes type = ion.Type;
            // Counts down the residues still to be passed before the split.
            int diff = ion.Position;

            int start, stop;
            int deltaIter;
            // C-terminal types scan backwards from the last character, so Position counts residues
            // from the end.
            if (type == IonTypes.CTermRadical || type == IonTypes.CTerm || type == IonTypes.CTermWater)
            {
                start = cmid.Length - 1;
                stop = -1;
                deltaIter = -1;
            }
            else
            {
                start = 0;
                stop = cmid.Length;
                deltaIter = 1;
            }
            // The flag toggles on every bracket, so characters inside a modification are never
            // counted, in either scan direction.
            bool inModification = false;

            // for each character in the cmid string
            for (int i = start; i != stop; i += deltaIter)
            {
                // if the character is an amino-acid reduce the position by one (toward zero)
                if (cmid[i] != '_' && cmid[i] != '[' && cmid[i] != ']' && !inModification)
                {
                    diff--;
                }
                else
                {
                    // you are in modification mod bracket does the toggle of that 
                    if (cmid[i] == '[' || cmid[i] == ']')
                        inModification = !inModification;
                }
                // The check follows the decrement, so the Position-th residue's index is returned.
                // For example, a C-terminal ion at position 2 on "AC[57]DE" passes E then D and
                // returns 6.
                if (diff == 0)
                {
                    return i;
                }
            }
            // Reached when the string has fewer residues than Position.
            return -1;
        }
    }
}
