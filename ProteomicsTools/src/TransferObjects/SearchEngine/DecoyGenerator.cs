/*
 * Builds decoy protein sequences by reversing every residue between the first and last, which stay
 * in place. When a non-empty set of special residues is given, the reversed sequence goes through
 * a second pass that moves each run of special residues ahead of the non-special residue before
 * it. Otherwise the reversal alone is returned.
 */
using System;
using System.Linq;

namespace ProteomicsTools.TransferObjects.SearchEngine
{
    public class DecoyGenerator
    {
        /// <summary>
        /// A null or empty array makes GenerateDecoyProtein return the plain reversal.
        /// </summary>
        private char[] specialAA;

        public DecoyGenerator(char[] specialAA)
        {
            this.specialAA = specialAA;
        }

        public DecoyGenerator()
        {
            this.specialAA = null;
        }

        public string GenerateDecoyProtein(string originalSequence)
        {
            if(this.specialAA == null || this.specialAA.Length == 0)
            {
                return GenerateSimpleDecoy(originalSequence);
            }
            else
            {
                return GenerateDecoyWithSpecialAA(originalSequence);
            }
        }

        private string GenerateSimpleDecoy(string originalSequence)
        {
            return inverseSequence(originalSequence);
        }

        private string GenerateDecoyWithSpecialAA(string originalSequence)
        {
            // If the protein contains special amino acids
            // we just insert them into the decoy
            string decoyFirst = inverseSequence(originalSequence);

            return exchangeSpecialAA(decoyFirst);
        }

        private string inverseSequence(string sequence)
        {
            // The sequence needs at least two characters, because shorter input makes Substring
            // throw; for example "MABCK" becomes "MCBAK".
            char[] cts = sequence.Substring(1, sequence.Length - 2).ToCharArray();
            Array.Reverse(cts);
            return sequence[0] + (new string(cts)) + sequence[sequence.Length - 1];
        }

        private string exchangeSpecialAA(string sequence)
        {
            string ret = "";
            // Holds the latest non-special residue until the next non-special one arrives, so a
            // special residue is written before it; with K special, "ABKC" gives "AKBC".
            char lastAA = sequence[0];
            for (int i = 1; i < sequence.Length; i++)
            {
                if (this.specialAA.Contains(sequence[i]))
                {
                    ret += sequence[i];
                }
                else
                {
                    ret += lastAA;
                    lastAA = sequence[i];
                }
            }
            ret += lastAA;
            return ret;
        }
    }
}
