/*
 * Fills the inherited combinations table, where combinations[k][n] holds byte arrays of length n
 * with exactly k ones, one for each way to place k modifications on n positions. Up to the
 * threshold of positions, each row comes from enumerating the integers between the smallest and
 * the largest bit pattern with k ones. Beyond it, positions are split into two halves and
 * half-size patterns from GetCombinations are concatenated. The integer pass must run first
 * because it allocates each combinations[k] row that the divide-and-conquer pass writes into.
 * Pattern order inside a row is not fixed, since rows are built in parallel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

namespace SearchEngineProcessLayer.Searching.IMPG_Enumeration
{
    public class PeptideEnumerationFaster : AIMPGEnumerator
    {
        /// <summary>
        /// up to this number of modifiable positions PermutationsByIntegers is used
        /// </summary>
        static int nrOfModifiablePositionsByIntegers = 15;
        /// <summary>
        /// Guards the shared allCombos list written from inside Parallel.For.
        /// </summary>
        private object listLock = new object();

        public PeptideEnumerationFaster(SearchSpaceManager ssm) : base(ssm)
        { }

        public PeptideEnumerationFaster(int maxVarMod, int maxModifiablePos) : base(maxModifiablePos, maxVarMod)
        { }

        protected override void initCombinations(int maxMod, int maxPossiblePositions)
        {
            // For maxPossiblePositions 20, integers fill positions 0..15 and divide-and-conquer
            // fills 16..20. At exactly 15, useDAC is true but the divide-and-conquer loop has no n
            // to visit.
            bool useDAC = maxPossiblePositions >= nrOfModifiablePositionsByIntegers;
            int maxNrOfModifiablePosition = useDAC ? nrOfModifiablePositionsByIntegers : maxPossiblePositions;
            PermutationsByIntegers(maxMod, maxPossiblePositions, maxNrOfModifiablePosition);
            if (useDAC)
            {
                PermutationsByDivideAndConquer(maxMod, maxPossiblePositions);
            }
        }

        /// <summary>
        /// Cells where pos is below b are never assigned and stay null.
        /// </summary>
        protected void PermutationsByIntegers(int maxMod, int maxPossiblePositions, int nrOfModifiablePositionsByInt)
        {
            nrOfModifiablePositionsByInt = nrOfModifiablePositionsByInt == -1 ? maxPossiblePositions : nrOfModifiablePositionsByInt;

            for (byte b = 0; b < maxMod + 1; b++)
            {
                combinations[b] = new List<byte[]>[maxPossiblePositions + 1];
                for (byte pos = b; pos < nrOfModifiablePositionsByInt + 1; pos++)
                {
                    var nrOfOnes = b;
                    var nrOfZeros = pos - b;

                    var firstCSharpList = new bool[nrOfOnes].ToList();
                    var secondCSharpList = new bool[nrOfZeros].ToList();
                    for (int i = 0; i < nrOfOnes; i++)
                    {
                        firstCSharpList[i] = true;
                    }

                    var allCombos = new List<byte[]>();

                    // BitArray puts index 0 in the lowest bit. Zeros-then-ones therefore gives the
                    // largest number and ones-then-zeros the smallest. For b=2 and pos=4, the
                    // range is 3 (0011) to 12 (1100).
                    var firstArray = secondCSharpList.Concat(firstCSharpList).ToArray();
                    var secondArray = firstCSharpList.Concat(secondCSharpList).ToArray();
                    BitArray firstBitArray = new BitArray(firstArray);
                    BitArray secondBitArray = new BitArray(secondArray);

                    // CopyTo into a single int requires the pattern to fit in 32 bits.
                    int[] firstNumber = new int[1];
                    secondBitArray.CopyTo(firstNumber, 0);//down to top
                    int[] lastNumber = new int[1];
                    firstBitArray.CopyTo(lastNumber, 0);//top to down

                    // Each integer in the range is decoded independently. Its lowest pos bits
                    // become the pattern, with bit 0 as position 0.
                    Parallel.For(firstNumber[0], lastNumber[0] + 1, (i) =>
                    {
                        var number = new int[1] { i };
                        bool[] bits = new bool[32];
                        bool[] asBool = new bool[nrOfOnes + nrOfZeros];
                        new BitArray(number).CopyTo(bits, 0);
                        Array.Copy(bits, asBool, nrOfOnes + nrOfZeros);
                        byte[] test = TranslatePermutationToCount(asBool);
                        // This check fails only when pos is 0, where the translation returns one
                        // byte. So combinations[0][0] ends as an empty list.
                        if (test.Length == nrOfOnes + nrOfZeros)
                        {
                            var numberOfPTM = 0;
                            for (int m = 0; m < test.Length; m++)
                            {
                                numberOfPTM = numberOfPTM + test[m];
                            }
                            // Drops numbers in the range whose low bits hold a different count of
                            // ones. In the b=2, pos=4 example this keeps 3, 5, 6, 9, 10 and 12.
                            if (numberOfPTM == nrOfOnes)
                            {
                                lock (listLock)
                                {
                                    allCombos.Add(test);
                                }
                            }
                        }
                    });

                    combinations[b][pos] = allCombos;
                }
            }
        }

        /// <summary>
        /// Maps true to 1 and false to 0. An empty input gives a single zero byte rather than an
        /// empty array.
        /// </summary>
        protected byte[] TranslatePermutationToCount(bool[] permutation)
        {
            if (permutation.Length == 0)
            {
                return new byte[1];
            }
            byte[] temp = new byte[permutation.Length];
            for (int i = 0; i < permutation.Length; i++)
            {
                if (permutation[i])
                    temp[i] = 1;
                else
                    temp[i] = 0;
            }
            return temp;
        }

        /// <summary>
        /// fills the combinations beyond nrOfModifiablePositionsByIntegers by combining both halves of the modifiable positions
        /// </summary>
        /// <param name="maxMod"></param>
        /// <param name="maxPossiblePositions"></param>
        private void PermutationsByDivideAndConquer(int maxMod, int maxPossiblePositions)
        {
            for (byte k = 0; k < maxMod + 1; k++)
            {
                for (int n = nrOfModifiablePositionsByIntegers + 1; n < maxPossiblePositions + 1; n++)
                {
                    // Fills only the cells past the threshold, leaving the integer-built cells
                    // untouched.
                    combinations[k][n] = GetOnTheFlyCombinations(k, n);
                }
            }
        }

        /// <summary>
        /// splits the modifiable positions in two halves and pastes the combinations of both halves together
        /// </summary>
        /// <param name="modToPlace"></param>
        /// <param name="modifiablePositions"></param>
        /// <returns></returns> 
        protected override List<byte[]> GetOnTheFlyCombinations(int modToPlace, int modifiablePositions)
        {
            var combinationPasters = new List<CombinationPaster>(modToPlace);

            // Odd counts put the extra position in the first half.
            int butFirst = (int)Math.Ceiling(modifiablePositions / 2.0);//3=2//5=3
            int butSecond = (int)Math.Floor(modifiablePositions / 2.0);//3=1//5=2
            // Each b proposes a split of mods between the halves, clamped to each half's size. For
            // 3 mods on 5 positions (halves 3 and 2), b=0..3 give splits (1,2), (1,2), (2,1) and
            // (3,0), so some splits repeat.
            for (int b = 0; b <= modToPlace; b++)
            {
                int butFirstLocal = b > butFirst ? butFirst : b;
                int butSecondLocal = modToPlace - butFirstLocal;
                if (butSecondLocal > butSecond)
                {
                    butSecondLocal = butSecond;
                    butFirstLocal = modToPlace - butSecondLocal;
                }

                var firstTable = GetCombinations(butFirstLocal, butFirst);
                var secondTable = GetCombinations(butSecondLocal, butSecond);
                combinationPasters.Add(new CombinationPaster(firstTable, secondTable));
            }

            // Each paster fills only its own results list, so the pasters can run in parallel.
            Parallel.ForEach(combinationPasters, (comboPaster) => comboPaster.getResults());

            // The content comparer removes the duplicate patterns that repeated splits produce.
            HashSet<byte[]> results = new HashSet<byte[]>(new EqualByteArray());
            foreach (var s in combinationPasters)
            {
                foreach (var er in s.results)
                {
                    results.Add(er);
                }
            }

            return results.ToList();
        }

        /// <summary>
        /// For one split, forms the cartesian product of first-half and second-half patterns. If
        /// either list is empty, results stays empty.
        /// </summary>
        private class CombinationPaster
        {
            public List<byte[]> results;
            private List<byte[]>[] posCombPerPos = new List<byte[]>[2];
            private object listlock = new object();

            public CombinationPaster(List<byte[]> firstCombinations, List<byte[]> secondCombinations)
            {
                posCombPerPos[0] = firstCombinations;
                posCombPerPos[1] = secondCombinations;
                results = new List<byte[]>(firstCombinations.Count*secondCombinations.Count);
            }

            public void getResults()
            {
                byte[][] state = new byte[2][];
                AllCombos(0, state);
            }

            /// <summary>
            /// Recursion picks one pattern per half: level 0 chooses the first half, level 1 the
            /// second, and level 2 pastes them.
            /// </summary>
            private void AllCombos(int level, byte[][] current)
            {
                if (level == 2)
                {
                    CombineByteArrays(current[0], current[1]);
                    return;
                }

                foreach (var comb in posCombPerPos[level])
                {
                    current[level] = comb;
                    AllCombos(level + 1, current);
                }
            }

            private void CombineByteArrays(byte[] a, byte[] b)
            {
                // The first-half pattern fills the low indexes and the second-half pattern
                // follows.
                byte[] c = new byte[a.Length + b.Length];

                for (int i = 0; i < a.Length; i++)
                {
                    c[i] = a[i];
                }
                for (int i = 0; i < b.Length; i++)
                {
                    c[a.Length + i] = b[i];
                }
                lock (listlock)
                {
                    results.Add(c);
                }
            }
        }

        /// <summary>
        /// Compares byte arrays by length and content so the set can find equal patterns.
        /// </summary>
        private class EqualByteArray : EqualityComparer<byte[]>
        {
            public override bool Equals(byte[] x, byte[] y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                if (x.Length != y.Length)
                {
                    return false;
                }

                for (int i = 0; i < x.Length; i++)
                {
                    if (x[i] != y[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            public override int GetHashCode(byte[] obj)
            {
                unchecked
                {
                    // Seeding with the length separates patterns of different lengths. For [1,0],
                    // the hash runs 26, then 443, then 7531.
                    var hash = 13 * obj.Length;

                    for (int k = 0; k < obj.Length; k++)
                    {
                        hash = 17 * hash + obj[k];
                    }
                    return hash;
                }
            }
        }
    }
}
