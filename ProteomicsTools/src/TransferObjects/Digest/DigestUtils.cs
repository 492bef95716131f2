/*
 * Several IDigestHash implementations turn a sequence, or a slice of a protein sequence given by
 * offset and length, into a long so a peptide can be hashed in place; DefaultHash alone cuts a
 * substring. Most subtract 64 from each character, mapping 'A' (65) to 1. PeptideStringSequence is
 * a view onto such a slice with indexing, equality, ordering, substrings and a DJB2-based hash
 * code.
 */
using ProteomicsTools.TransferObjects.Interfaces;
using System;
using System.Linq;

namespace ProteomicsTools.TransferObjects.Digest
{
    public class DefaultHash : IDigestHash
    {

        public long computeHash(string sequence)
        {
            // String.GetHashCode gives an int widened to long, and .NET does not guarantee it
            // stays the same across processes or runtimes.
            return sequence.GetHashCode();
        }


        public long computeHash(string proteinSequence, int offset, int length)
        {
            return computeHash(proteinSequence.Substring(offset, length));
        }

    }

    public class ProteinHash : IDigestHash
    {
        private static readonly ulong charOffset = 64;

        public long computeHash(string proteinSequence, int offset, int length)
        {

            // Each character is XORed in and then shifted 2 bits, so anything added 32 or more
            // steps before the end, this start value included, is pushed out and only the last 31
            // characters count. Example: "A" gives (long.MaxValue ^ 1) << 2 = -8.
            long hashCode = long.MaxValue;

            for (int i = offset; i < offset + length; i++)
            {
                hashCode ^= (int)(proteinSequence[i] - charOffset); // http://stackoverflow.com/questions/16204639/most-efficient-procedure-for-string-comparison
                hashCode <<= 2;
            }
            return hashCode;
        }


        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }

    public class FNV1 : IDigestHash
    {



        private static readonly ulong fnv_basis = 14695981039346656037;
        private static readonly ulong fnv_prime = 1099511628211;
        private static readonly ulong charOffset = 64;

        public long computeHash(string proteinSequence, int offset, int length)
        {
            // Standard 64-bit FNV offset basis and prime; XOR before multiply is the FNV-1a order,
            // and the product wraps modulo 2^64.
            ulong hash = fnv_basis;

            for (int i = offset; i < offset + length; i++)
            {
                hash ^= proteinSequence[i] - charOffset; // http://stackoverflow.com/questions/16204639/most-efficient-procedure-for-string-comparison
                hash *= fnv_prime;
            }

            return (long)hash;
        }

        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }

    public class DJB2 : IDigestHash
    {
        private static readonly long charOffset = 64;
        int shiftwidth = 5;



        public long computeHash(string proteinSequence, int offset, int length)
        {
            const long magicConstant = 5381;

            long hash = magicConstant;

            for (int i = offset; i < offset + length; i++)
            {
                // (hash << 5) + hash is hash * 33, so each step is hash * 33 + (c - 64) with long
                // wrap-around. Example: "A" gives 5381 * 33 + 1 = 177574.
                hash = ((hash << shiftwidth) + hash) + (proteinSequence[i] - charOffset);
            }
            return hash;

        }

        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }

    public class RollingHash : IDigestHash
    {
        private static readonly long charOffset = 64;
        private long rollingMask = -1;
        private int shiftwidth = 1;
        private static long[] rollingMasks;

        /// <summary>
        /// rollingMasks[i] ends up with the lowest i + 1 bits set, from 1 at index 0 up to -1 (all
        /// 64 bits) at index 63.
        /// </summary>
        static RollingHash()
        {
            long current = 0;
            rollingMasks = new long[sizeof(long) * 8];
            for (int i = 0; i < rollingMasks.Length; i++)
            {
                current = current << 1 | 1;
                rollingMasks[i] = current;
            }
        }

        public RollingHash() { }
        public RollingHash(int rollingLength)
        {
            // Gives rollingHash the same mask and shift that computeHash derives for a slice of
            // this length; the default constructor keeps mask -1 and shift 1.
            this.rollingMask = getRollingMask(rollingLength);
            this.shiftwidth = getShiftWidth(rollingLength);
        }

        public long getRollingMask(int length)
        {
            // Lengths are clamped to 1..64 before the lookup; example: length 10 gives index 9,
            // the mask 1023 (10 low bits).
            length = Math.Min(rollingMasks.Length - 1, Math.Max(0, length - 1));
            return rollingMasks[length];
        }
        public int getShiftWidth(int length)
        {
            // 64 divided by the length, rounded down, at least 1; example: length 10 gives 6,
            // length 100 gives 1.
            return Math.Max(1, (int)((double)rollingMasks.Length / (double)length));
        }

        public long computeHash(string proteinSequence, int offset, int length)
        {
            long hash = 0;

            // computeHash ignores the instance fields and takes mask and shift from the slice
            // length.
            long mask = getRollingMask(length);
            int iShiftwidth = getShiftWidth(length);

            for (int i = offset; i < offset + length; i++)
            {
                // Example: "AB" with length 2 uses mask 3 and shift 32: 'A' leaves 1, then (1 <<
                // 32) ^ 2 masked to 2 bits leaves 2.
                hash = doRollingHash(hash, proteinSequence[i], mask, iShiftwidth);
            }
            return hash;
        }
        public long rollingHash(long lastHash, char nextChar)
        {
            return doRollingHash(lastHash, nextChar, rollingMask, shiftwidth);
        }

        private static long doRollingHash(long lastHash, char nextChar, long mask, int shiftwidth)
        {
            long currentHash = lastHash;

            //Shift the current Hash according to shiftwidth:
            currentHash = (currentHash << shiftwidth) ^ ((nextChar) - charOffset);

            //Limit the bitwidth for the new hash since ulong.Max > memory:
            currentHash = currentHash & mask;

            return currentHash;
        }

        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }

    public class SDBM : IDigestHash
    {
        private static readonly ulong charOffset = 64;

        public long computeHash(string proteinSequence, int offset, int length)
        {
            ulong hash = 0x00;

            for (int i = offset; i < offset + length; i++)
            {
                // Adding hash << 6 and hash << 16 and subtracting hash is hash * 65599, so each
                // step is hash * 65599 + (c - 64) modulo 2^64. Example: "AB" gives 1 * 65599 + 2 =
                // 65601.
                hash = ((ulong)proteinSequence[i] - charOffset) + (hash << 6) + (hash << 16) - hash;
            }

            return (long)hash;

        }

        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }












    /// <summary>
    /// A read-only window of length characters starting at offset in parent's sequence; characters
    /// are copied only by ToString and Substring.
    /// </summary>
    public class PeptideStringSequence : IComparable<PeptideStringSequence>
    {
        private static DJB2 hashfunction = new DJB2();

        IProtein parent;
        ushort offset;
        ushort length;


        public PeptideStringSequence(string seq)
        {
            // Wraps the string in a new DigestProtein with index 0 and empty description and path;
            // the length is stored as ushort, so seq must be at most 65535 characters.
            this.parent = new DigestProtein(0, seq, "", "");
            this.offset = 0;
            this.length = (ushort)seq.Length;
        }

        public PeptideStringSequence(IProtein parent, ushort offset, ushort length)
        {
            this.parent = parent;
            this.offset = offset;
            this.length = length;
        }


        public char this[int index]
        {
            get
            {
                // Index is relative to the window: with parent "MKPEPTIDE", offset 2 and length 7,
                // index 0 is 'P' and index 7 throws.
                if (index >= 0 && index < this.length)
                {
                    return parent.Sequence[offset + index];
                }
                else
                {
                    throw new IndexOutOfRangeException();
                }
            }
        }

        #region Equals + GetHash

        /// <summary>
        /// Compares character by character with another view or a string, regardless of parent or
        /// offset; any other type gives false. string.Equals with a view returns false, so equality
        /// with strings holds in this direction only.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is PeptideStringSequence)
            {

                PeptideStringSequence ob = (PeptideStringSequence)obj;
                bool result = this.Length == ob.Length;

                for (int i = 0; i < Length && result != false; i++)
                {
                    result = this[i] == ob[i];
                }
                return result;
            }

            else if (obj is string)
            {
                //Comparison with whole protein sequences might be not that efficient but who cares...
                string ob = (string)obj;
                bool result = this.Length == ob.Length;

                for (int i = 0; i < Length && result != false; i++)
                {
                    result = this[i] == ob[i];
                }
                return result;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region substring

        public string Substring(int startIndex)
        {
            return SubPeptide(startIndex).ToString();
        }

        public string Substring(int startIndex, int length)
        {
            return SubPeptide(startIndex, length).ToString();
        }

        public PeptideStringSequence SubPeptide(int startIndex)
        {
            // Requires startIndex below Length, so an empty tail is not allowed here. Example: the
            // "PEPTIDE" window at offset 2 with startIndex 3 becomes offset 5, length 4, "TIDE".
            if (startIndex >= 0 && startIndex < this.Length)
            {

                return new PeptideStringSequence(parent, (ushort)(this.offset + startIndex), (ushort)(this.length - startIndex));
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public PeptideStringSequence SubPeptide(int startIndex, int length)
        {
            // Unlike the one-argument form, startIndex equal to Length with length 0 passes and
            // gives an empty window.
            if (startIndex >= 0 && startIndex + length <= this.length)
            {
                return new PeptideStringSequence(parent, (ushort)(this.offset + startIndex), (ushort)length);
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        #endregion
        /// <summary>
        /// Orders by character code over the shared prefix, then shorter first: "PEP" &lt; "PEPT"
        /// and "PEZ" &gt; "PEPT".
        /// </summary>
        public int CompareTo(PeptideStringSequence b)
        {
            int minlength = Math.Min(this.Length, b.Length);

            int result = 0;
            for (int a = 0; a < minlength && result == 0; a++)
            {
                result = this[a].CompareTo(b[a]);
            }
            if (result == 0)
            {
                result = this.Length.CompareTo(b.Length);
            }
            return result;
        }
        public int Length
        {
            get { return length; }
        }

        public override string ToString()
        {
            return parent.Sequence.Substring(offset, length);
        }
        public override int GetHashCode()
        {
            // Equal windows yield equal DJB2 hashes whatever their parents, which keeps this
            // consistent with Equals between views; the long is truncated to int.
            return (int)hashfunction.computeHash(parent.Sequence, offset, length);
        }
    }
}
