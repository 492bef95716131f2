/*
 * Scores a peptide-spectrum match as -10·log10 of a binomial tail probability for the peptide's
 * fragment ions matched among a scan's top-ranked peaks. score matches theoretical ions against
 * the scan's hashed, ranked features through getRankMatches. getMaxScore then turns the per-rank
 * counts into the best score over all rank depths. score repeats this once with neutral-loss
 * variants of the matched ions and keeps the better result. Scores are read from a table built in
 * the constructor, or computed by computeScore outside it.
 */
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.BasicObjects;
using MathNet.Numerics;
using MassRecalibrationLibrary;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.RawFileAccess;
using SearchEngineProcessLayer.Searching;
using System;
using System.Collections.Generic;
using System.Linq;

using FragLib.Fragments;
using EnvironmentVariables;
using ProteomicsTools.SpeclibCaching;
using ReportableInterface;
using ReportableInterface.Export;

namespace SearchEngineProcessLayer.Scoring
{
    public class AndromedaScore : IScoringFunction
    {
        LossType[] losstypes;
        FragLib.Fragments.Fragmentation frg_calc = new Fragmentation((FragLib.AminoAcidMasses)null);

        /// <summary>
        /// Binomial coefficients for n and k below 400, filled by the constructor.
        /// </summary>
        double[][] binomialMatrix;
        /// <summary>
        /// Only feature ranks 0 to 19 count as matches, and the precomputed table has one row per
        /// rank depth up to this size.
        /// </summary>
        readonly int TOP_N_FILTER = 20;

        AMassRecalibration massCalibration = AMassRecalibration.getDefaultCalibrationObject(CustomDataStructures.MassAnalyzerType.Orbitrap, EnvironmentVariables.EnumMassSpecFileTypes.Thermo);

        /// <summary>
        /// Null is ignored, so the default Orbitrap calibration stays in use until another one is
        /// set.
        /// </summary>
        public AMassRecalibration MassCalibration { set { if (value != null) massCalibration = value; } }

        public AndromedaScore()
        {
            losstypes = CommonFragmentLossTypesFactory.getInstance().getCommonLossTypes();
            // Must run before initScores, because the table calls computeScore, which reads this
            // matrix through Binomial.
            buildBinomialMatrix(400);

            initScores();
        }

        private void buildBinomialMatrix(int size)
        {
            binomialMatrix = new double[size][];
            for (int n = 0; n < binomialMatrix.Length; n++)
            {
                binomialMatrix[n] = new double[size];
                for (int k = 0; k < binomialMatrix[n].Length; k++)
                {
                    binomialMatrix[n][k] = SpecialFunctions.Binomial(n, k);
                }
            }
        }

        public double Binomial(int n, int k)
        {
            // Outside the 400 by 400 table the coefficient is computed directly.
            if (n >= binomialMatrix.Length || k >= binomialMatrix.Length)
                return SpecialFunctions.Binomial(n, k);
            return binomialMatrix[n][k];
        }


        public virtual double score(ProcessedScanEvent processedScan, PSMObject psm)
        {
            IPeptide pep = psm.peptide;

            double bestScore = 0;
            // N is the number of detected features; with none, the score stays 0 and no ions are
            // kept.
            int N = processedScan.featuresFound;

            Dictionary<int, List<RankedMSFeature>> hashedSpectrumPeaks = processedScan.featureDictionary;
            int totalNrOfIons = pep.IonList.Count;
            List<FragmentIon> matchingIons = new List<FragmentIon>(pep.IonList.Count);

            if (N > 0)
            {
                ushort featureCharge = processedScan.scan.PrecusorSelection[0].PrecursorCharge;

                int[] qMatches = getRankMatches(hashedSpectrumPeaks, pep.IonList,
                    massCalibration, processedScan.scan.RT, matchingIons, 
                    featureCharge);
                double firstPassRankScore = getMaxScore(qMatches, N, totalNrOfIons);

                bestScore = firstPassRankScore;


                // Second pass: neutral-loss variants of the first-pass matches are scored together
                // with those matches. n becomes the count of loss ions plus all theoretical ions,
                // and the second pass replaces the first only if it scores higher.
                if ((losstypes.Length > 0) && (matchingIons.Count > 0))
                {
                    List<FragmentIon> lossTypeFragmentIons = generateSecondPassLossTypeFragmentIons(matchingIons, 
                        pep.StrippedSequence.ToString());

                    totalNrOfIons = lossTypeFragmentIons.Count + pep.IonList.Count;

                    lossTypeFragmentIons.AddRange(matchingIons);
                    List<FragmentIon> newMatchingIons = new List<FragmentIon>(lossTypeFragmentIons.Count);

                    qMatches = getRankMatches(hashedSpectrumPeaks, lossTypeFragmentIons,
                        massCalibration, processedScan.scan.RT, newMatchingIons, featureCharge);
                    double secondPassRankScore = getMaxScore(qMatches, N, totalNrOfIons);

                    if (secondPassRankScore > firstPassRankScore)
                    {
                        bestScore = secondPassRankScore;
                        matchingIons = newMatchingIons;
                    }   
                }
            }

            // computeScore yields +infinity when the tail probability underflows to 0, since
            // log10(0) is negative infinity and is multiplied by -10; such a score is reported as
            // 0.
            if (double.IsInfinity(bestScore))
                return 0;

            double sumDeltaMassMeasured = 0;
            // Only PSMs scoring above 5 keep their matched ions, which Recalibration reads as MS2
            // calibration points.
            if (bestScore > 5)
            {
                List<SlimFragmentIon> slimMatchedIons = new List<SlimFragmentIon>(matchingIons.Count);
                foreach (FragmentIon fragmentIon in matchingIons)
                {
                    slimMatchedIons.Add(new SlimFragmentIon(fragmentIon));

                    double recalibratedMz = massCalibration.getRecalibratedMass(fragmentIon.Mz, processedScan.scan.RT);
                    sumDeltaMassMeasured += Math.Abs(fragmentIon.MeasuredMz - recalibratedMz);

                }

                psm.matchedIons = slimMatchedIons;
            }

            return bestScore;
        }

        /// <summary>
        /// Each loss type other than null or None that the factory allows for the sequence yields
        /// one new ion of the same type, position and charge. An ion that already carries a loss
        /// gets the combined loss type.
        /// </summary>
        private List<FragmentIon> generateSecondPassLossTypeFragmentIons(List<FragmentIon> firstPassMatchingIons, string strippedSequence)
        {
            List<FragmentIon> secondPassFragmentIons = new List<FragmentIon>(firstPassMatchingIons.Count * losstypes.Length);
            
            foreach (var ion in firstPassMatchingIons)
            {
                for (int j = 0; j < losstypes.Length; j++)
                {
                    var lossType = losstypes[j];
                    if (lossType == null || lossType.CommonLossType == FragLib.TransferObjects.CommonLossTypes.None)
                        continue;

                    bool allowLoss = CommonFragmentLossTypesFactory.getInstance().allowLoss(lossType, strippedSequence, ion, -1, null);
                    if (!allowLoss)
                        continue;

                    LossType newLossType;
                    if (ion.LossType.CommonLossType == FragLib.TransferObjects.CommonLossTypes.None)
                    {
                        newLossType = lossType;
                    }
                    else
                    {
                        // update ion type
                        newLossType = CommonFragmentLossTypesFactory.getInstance().getNewLossType(new List<LossType>() { ion.LossType, lossType });
                    }

                    // The m/z is recomputed from the ion's mass, type and charge with the new loss
                    // applied.
                    double mz = frg_calc.getMz(ion.Mass, ion.Type, ion.Charge, newLossType);

                    FragmentIon lossTypeIon = new FragmentIon(ion.Type, (int)ion.Position, mz, ion.Charge, newLossType);
                    secondPassFragmentIons.Add(lossTypeIon);
                }
            }

            return secondPassFragmentIons;
        }

        /// <summary>
        /// Looks up each ion's neutral mass in its hash bucket and both neighbours, so masses near
        /// a bucket edge still find features. Each feature is tested at its own charge against the
        /// recalibrated theoretical m/z, and the closest feature within tolerance wins. Winners
        /// ranked 20 or worse are dropped.
        /// </summary>
        private int[] getRankMatches(Dictionary<int, List<RankedMSFeature>> ranked_consensus,
            List<FragmentIon> ions, AMassRecalibration massCalibration, double rt, List<FragmentIon> allMatchedIons
            ,ushort featureCharge)
        {
            int[] matches = new int[TOP_N_FILTER];
            int max = 0;
            foreach (FragmentIon ion in ions)
            {
                double mass = MSUtil.getMass(ion.Mz, ion.Charge);
                int hash = MSFeatureDetector.MassToHash(mass);
                double min_diff = double.MaxValue;
                RankedMSFeature best = null;

                for (int iDelta = hash - 1; iDelta <= hash + 1; iDelta++)
                {
                    List<RankedMSFeature> items;
                    if (ranked_consensus.TryGetValue(iDelta, out items))
                    {
                        foreach (RankedMSFeature item in items)
                        {
                            double featureMass = item.MZ;

                            double theoreticalMass = MSUtil.applyCharge(mass, item.Charge);

                            double recalibratedTheoMz = massCalibration.getRecalibratedMass(theoreticalMass, rt);

                            var tol = massCalibration.getTolerance(recalibratedTheoMz, rt);

                            double diff = Math.Abs(featureMass - recalibratedTheoMz);
                            if (diff < min_diff && diff < tol)
                            {
                                best = item;
                                min_diff = diff;
                            }
                        }
                    }
                }
                if (best != null && best.Rank < matches.Length)
                {
                    // The stored ion is a copy carrying the feature's charge, measured m/z and
                    // intensity, so the peptide's ion list stays unchanged.
                    var fragmentIon = ion.copy();
                    fragmentIon.Charge = best.Charge;
                    fragmentIon.Mz = MSUtil.applyCharge(mass, best.Charge);
                    fragmentIon.MeasuredIntensity = best.Feature.MonoIsotopic.Intensity;
                    fragmentIon.MeasuredMz = (float)best.MZ;
                    allMatchedIons.Add(fragmentIon);

                    matches[best.Rank]++;
                    max = Math.Max(max, best.Rank);
                }
            }
            // Trims the counts to ranks 0 through the highest matched rank, so no matches give a
            // single zero. BlockCopy takes a byte count, hence the sizeof(int).
            int[] q_matches = new int[max + 1];
            Buffer.BlockCopy(matches, 0, q_matches, 0, q_matches.Length * sizeof(int));
            return q_matches;
        }

        /// <summary>
        /// Turns the per-rank counts into running totals in place, so qMatches[i] counts ions
        /// matched at ranks 0 to i. Each depth from 1 up is scored, and depth 0 never is. For
        /// example, counts [2,1,3] become [2,3,6] and are scored as q=1,k=3 and q=2,k=6.
        /// </summary>
        private double getMaxScore(int[] qMatches, int N, int totalNrOfIons)
        {
            double bestScore = 0;
            double[] partialScores = new double[qMatches.Length];
            for (int i = 1; i < qMatches.Length; i++)
            {
                qMatches[i] += qMatches[i - 1];
                int matches = qMatches[i];
                double score = 0d;

                // The table covers q up to 19, n up to 399 and k below n; other cases, such as
                // every ion matched (k equal to n), are computed directly.
                if (i < PRECOMPUTEDSCORES.Length
                    && totalNrOfIons < PRECOMPUTEDSCORES[i].Length
                    && matches < PRECOMPUTEDSCORES[i][totalNrOfIons].Length)
                {
                    score = PRECOMPUTEDSCORES[i][totalNrOfIons][matches];
                }
                else
                {
                    score = computeScore(i, totalNrOfIons, matches);
                }

                bestScore = Math.Max(bestScore, score);
                partialScores[i] = score;
            }

            return bestScore;
        }

        /// <summary>
        /// Returns -10·log10 of P(X ≥ k) for n ions that each match with probability q/100. For
        /// example, q=1, n=10, k=10 gives 1e-20 and a score of 200, while k=0 gives probability 1
        /// and a score of 0.
        /// </summary>
        private double computeScore(int q, int n, int k)
        {
            double score = 0d;
            for (int i = k; i <= n; i++)
            {
                double partial = Binomial(n, i);
                partial = partial * Math.Pow(q / 100d, i) * Math.Pow(1d - q / 100d, n - i);

                score += partial;
            }
            return Math.Log10(score) * -10d;
        }

        // precompute values for not more than 20 peaks per windowand 
        // maximum 400 ions (sequences up to length 100 using all possible ion types + losstypes):
        double[][][] PRECOMPUTEDSCORES;

        private void initScores()
        {
            // Row q=0 stays null, because getMaxScore starts at q=1. Each n row holds entries for
            // k from 0 to n-1.
            PRECOMPUTEDSCORES = new double[TOP_N_FILTER][][];
            for (int q = 1; q < PRECOMPUTEDSCORES.Length; q++)
            {
                PRECOMPUTEDSCORES[q] = new double[400][];
                for (int n = 0; n < PRECOMPUTEDSCORES[q].Length; n++)
                {
                    PRECOMPUTEDSCORES[q][n] = new double[n];
                    for (int k = 0; k < PRECOMPUTEDSCORES[q][n].Length; k++)
                    {
                        PRECOMPUTEDSCORES[q][n][k] = computeScore(q, n, k);
                    }
                }
            }
        }


    }
}
