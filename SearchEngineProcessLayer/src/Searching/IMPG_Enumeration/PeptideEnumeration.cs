/*
 * Places modification counts over modifiable positions as 0/1 byte patterns, reusing the tables of
 * its base class but overriding how they are built. Every table row comes from the integer method,
 * with no divide-and-conquer step. On-the-fly requests are answered by permuting a string of zeros
 * and ones. Each distinct permutation is kept once, then turned into a byte array in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SearchEngineProcessLayer.Searching.IMPG_Enumeration
{
    public class PeptideEnumeration : PeptideEnumerationFaster
    {
        /// <summary>
        /// Guards the shared permutation set while recursivePermutationString adds to it.
        /// </summary>
        private object listLock = new object();

        public PeptideEnumeration(SearchSpaceManager ssm) : base(ssm)
        { }

        /// <summary>
        /// The argument names are in a different order from the base constructor's, so the values
        /// are passed to it in its own order.
        /// </summary>
        public PeptideEnumeration(int maxModifiablePos, int maxVarMod) : base(maxVarMod, maxModifiablePos)
        { }

        /// <summary>
        /// enumerates the combinations for all possible positions by integers
        /// </summary>
        /// <param name="maxMod"></param>
        /// <param name="maxPossiblePositions"></param>
        protected override void initCombinations(int maxMod, int maxPossiblePositions)
        {
            // Passing -1 makes the base use maxPossiblePositions as the limit, so every row is
            // filled by enumerating integers.
            PermutationsByIntegers(maxMod, maxPossiblePositions, -1);
        }

        /// <summary>
        /// If modToPlace exceeds modifiablePositions, the zero loop does not run and the string is
        /// modToPlace ones. Zero positions and zero mods give an empty string, and the recursion
        /// then adds nothing.
        /// </summary>
        protected override List<byte[]> GetOnTheFlyCombinations(int modToPlace, int modifiablePositions)
        {
            string barsAndStars = "";
            for (int i = 0; i < modifiablePositions - modToPlace; i++)
            {
                barsAndStars += "0";
            }
            for (int i = 0; i < modToPlace; i++)
            {
                barsAndStars += "1";
            }

            // Swapping equal characters yields the same string many times, so the set keeps one
            // copy. For modToPlace 2 over 3 positions, "011" gives 6 swap orderings but only 011,
            // 101 and 110 remain.
            HashSet<string> permutationResults = new HashSet<string>();
            recursivePermutationString(permutationResults, barsAndStars, 0, barsAndStars.Length - 1);
            List<StringToByteArray> parallelTranslatedResults =
                new List<StringToByteArray>(permutationResults.Count);
            foreach (var t in permutationResults)
            {
                parallelTranslatedResults.Add(new StringToByteArray(t));
            }

            // Each wrapper writes only its own field, so the parallel translation shares no state.
            Parallel.ForEach(parallelTranslatedResults, (stringtobyte) =>
            {
                stringtobyte.TranslateStringToBytes();
            });
            // The list order follows the set's enumeration order, not a sorted order.
            return parallelTranslatedResults.Select(stb => stb.strConvertedToBytes).ToList();
        }

        /// <summary>
        /// Builds permutations by swapping. Each level fixes index l by swapping every index from l
        /// to h into it, working on a fresh copy so the caller's string stays unchanged.
        /// </summary>
        private void recursivePermutationString(HashSet<string> allPermutations, string barsAndStars, int l, int h)
        {

            // Only one index is left, so the string is a complete permutation.
            if (l == h)
            {
                lock (listLock)
                {
                    allPermutations.Add(barsAndStars); // Add this permutation to the list 
                }
            }
            else
            {
                for (int i = l; i <= h; i++)
                {
                    char[] charTemp = barsAndStars.ToCharArray();//Convert the string to character array
                    char charTemp1 = charTemp[l];

                    charTemp[l] = charTemp[i];//Swap the current index with the temp index 
                    charTemp[i] = charTemp1;

                    recursivePermutationString(allPermutations, new string(charTemp), l + 1, h);
                }
            }
        }

        /// <summary>
        /// Wraps one 0/1 string. strConvertedToBytes stays null until TranslateStringToBytes runs.
        /// </summary>
        private class StringToByteArray
        {
            private string strOnesZeros;
            public byte[] strConvertedToBytes;

            public StringToByteArray(string strOnesZeros)
            {
                this.strOnesZeros = strOnesZeros;
            }

            public void TranslateStringToBytes()
            {
                // An empty string yields a single zero byte, the same as
                // TranslatePermutationToCount in the base.
                if (strOnesZeros.Length == 0)
                {
                    strConvertedToBytes = new byte[1];
                    return;
                }
                byte[] code = new byte[strOnesZeros.Length];
                for (int i = 0; i < strOnesZeros.Length; i++)
                {
                    // Any character other than '1' becomes 0.
                    if (strOnesZeros[i] == '1')
                        code[i] = 1;
                    else
                        code[i] = 0;
                }
                strConvertedToBytes = code;
            }
        }
    }
}
