/*
 * Estimates false discovery statistics for target scores by comparing them with decoy scores.
 * Decoy scores form the null sample, and an APvalueEstimator, normal by default, turns each target
 * score into a p-value. calcQvaluesFromPvalues then estimates the null count from the p-values at
 * or above lambda and derives q-values, FDR, sensitivity and confusion counts by score rank.
 * doCalculatePEP can also add posterior error probabilities from kernel densities. Result arrays
 * follow the order of the NoDecoy observations in the input list.
 */
using EnvironmentVariables;
using MathNet.Numerics.Interpolation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelbeRex.Stats.KernelEstimator;

namespace PelbeRex.Stats
{
    public static class QValue
    {
        /// <summary>
        /// Unlike calcQValuesFromNull, every observation, decoys included, gets a p-value against
        /// the decoy scores, in input order.
        /// </summary>
        public static List<double> calcPValuesFromNull(List<Observation> observations, APvalueEstimator pvalueEstimator = null)
        {
             var nullCScores = observations.Where(obs => obs.classification == Classification.Decoy);
            List<Observation> targetIters = observations;
            var pvals = calcPvalueFromNullDist(nullCScores.Select(observation =>
            {
                return observation.CScore;
            }).ToList(), targetIters.Select(observation =>
            {
                return observation.CScore;
            }).ToList(), pvalueEstimator);
            return pvals;
        }

        public static FDRResult calcQValuesFromNull(List<Observation> observations, double lambda = 0.4, APvalueEstimator pValueEstimator = null, bool calculatePEP = false)
        {
            // noDecoys holds the Decoy-class observations, whose scores form the null sample; the
            // targets are the NoDecoy observations.
            var noDecoys = observations.Where(obs => obs.classification == Classification.Decoy);
            var targetIters = observations.Where(obs => obs.classification == Classification.NoDecoy);
            var targetCScores = targetIters.Select(observation =>
            {
                return observation.CScore;
            }).ToList();
            List<double> noDecoyScores = noDecoys.Select(observation =>
            {
                return observation.CScore;
            }).ToList();
            var pvals = calcPvalueFromNullDist(noDecoyScores, targetCScores, pValueEstimator);



            var qVals = calcQvaluesFromPvalues(pvals, targetCScores, lambda);

            if (calculatePEP)
            {
                doCalculatePEP(observations, noDecoyScores, targetCScores, qVals);
            }
            return qVals;
        }

        private static void doCalculatePEP(List<Observation> observations, List<double> decoyCScores, List<double> targetCScores, FDRResult result)
        {
            // Works on copies, so shuffling and trimming do not reorder the lists the q-values
            // were computed from.
            var tScores = new List<double>(targetCScores);
            var nScores = new List<double>(decoyCScores);

            tScores.Shuffle();
            // After Shuffle, at most the first 5000 scores of each sample are kept for the kernel
            // fits.
            tScores = tScores.Take(Math.Min(5000, tScores.Count)).ToList();
            nScores.Shuffle();
            nScores = nScores.Take(Math.Min(5000, nScores.Count)).ToList();
            var decoyEstimator = new KernelPValueEstimator().getDistribution(nScores.ToArray());
            var targetEstimator = new KernelPValueEstimator(1.0).getDistribution(tScores.ToArray());



            // The index i counts only NoDecoy observations, so it matches the positions in the
            // result arrays.
            var queryTargets =
                observations.Where(o => o.classification == Classification.NoDecoy).Select((o, i) => new Tuple<Observation, int>(o, i)).ToList();

            // Each entry writes its own pep index, so the parallel writes do not overlap.
            Parallel.ForEach(queryTargets, entry =>
            {
                calculatePEPForObservation(entry, result, decoyEstimator, targetEstimator);
            });
        }

        private static void calculatePEPForObservation(Tuple<Observation, int> entry, FDRResult result, DensityEstimator_Composite decoyEstimator, DensityEstimator_Composite targetEstimator)
        {
            Observation observation = entry.Item1;
            int index = entry.Item2;

            // PEP is the decoy density weighted by the estimated null count, divided by the target
            // density weighted by all targets, capped at 1; a non-positive, NaN or infinite
            // denominator gives NaN.
            double densityT = targetEstimator.density(observation.CScore) * result.n;
            double densityD = decoyEstimator.density(observation.CScore) * result.numFalse;

            if (densityT > 0 && !double.IsNaN(densityT) && !double.IsInfinity(densityT))
            {
                result.pep[index] = Math.Min(1, densityD / densityT);
            }
            else
            {
                result.pep[index] = double.NaN;
            }
        }

        public static FDRResult calcQvaluesFromPvalues(List<double> pValsNoDecoy, List<double> cScoresNoDecoy, double lambda)
        {
            if (pValsNoDecoy == null || !pValsNoDecoy.Any())
                return new FDRResult(0);
            // pi0 here is an estimated count of null targets, not a proportion.
            double pi0 = estimateNullCountUsingFixedLambda(pValsNoDecoy, lambda);
            // Target indices are put in descending order of score; among tied scores, the
            // ascending sort's order is reversed.
            List<KeyValuePair<double, int>> pairs = cScoresNoDecoy.Select((cScore, i) => new KeyValuePair<double, int>(cScore, i)).OrderBy(cScore => cScore.Key).ToList();
            pairs.Reverse();

            var pvalArr = pValsNoDecoy.ToArray();
            double[] cScoreArr = cScoresNoDecoy.ToArray();
            Array.Sort(cScoreArr);
            Array.Reverse(cScoreArr);
            Array.Sort(pvalArr);
            int[] ranks = pairs.Select(cScore => cScore.Value).ToArray();

            // ranks_useQValue[i] is the number of targets scoring at least the i-th highest score,
            // so tied scores share the largest rank of their group.
            uint[] ranks_useQValue = calcCScoreRanks(cScoreArr);
            FDRResult qRes = new FDRResult(pValsNoDecoy.Count);
            qRes.numFalse = (int)pi0;
            qRes.numTrue = pValsNoDecoy.Count - qRes.numFalse;

            double max = Double.MinValue;
            for (int i = 0; i < ranks_useQValue.Length; i++)
            {
                // The q-value is the estimated null count times this p-value, divided by the
                // number of targets at or above this score. Example: scores 3, 1, 2 with p 0.01,
                // 0.5, 0.2 and lambda 0.4 give pi0 ≈ 1.667 and ranks 1, 3, 2, so the q-values are
                // 0.0167, 0.278 and 0.1667.
                qRes.qValues[ranks[i]] = pi0 * pValsNoDecoy[ranks[i]] / ranks_useQValue[i];
                int rank = (int)ranks_useQValue[i];
                int rank_inv = qRes.n - rank;

                // fp is the expected number of nulls with a p-value at or below this one; tp, tn
                // and fn follow by subtraction from the rank, the null count and the number of
                // targets below this score.
                qRes.fp[ranks[i]] = qRes.numFalse * pValsNoDecoy[ranks[i]];
                qRes.tp[ranks[i]] = rank - qRes.fp[ranks[i]];
                qRes.tn[ranks[i]] = qRes.numFalse - qRes.fp[ranks[i]];
                qRes.fn[ranks[i]] = rank_inv - qRes.tn[ranks[i]];

                var fdr = (rank == 0) ? 0 : qRes.fp[ranks[i]] / rank;
                qRes.fdr[ranks[i]] = fdr > 1? 1 : fdr < 0 ? 0: fdr;
                var sens = (qRes.numTrue == 0) ? 0 : qRes.tp[ranks[i]] / qRes.numTrue;
                qRes.sensitivity[ranks[i]] = sens > 1 ? 1 : sens < 0 ? 0 : sens;
                qRes.fpr[ranks[i]] = Math.Min(1,Math.Max(0, (qRes.numFalse == 0) ? 0 : qRes.fp[ranks[i]] / qRes.numFalse));
                // sValues holds the running maximum of sensitivity, from the top score downward.
                max = Math.Max(qRes.sensitivity[ranks[i]], max);
                qRes.sValues[ranks[i]] = max;
                qRes.pValues[ranks[i]] = pValsNoDecoy[ranks[i]];
            }

            var last = qRes.qValues.Length - 1;
            qRes.qValues[ranks[last]] = Math.Min(qRes.qValues[ranks[last]], 1);

            // Walking upward from the lowest score, each q-value becomes the minimum of itself and
            // the one below, so q-values never rise as the score rises; in the example, 0.278,
            // 0.1667 and 0.0167 all stay.
            for (int i = last - 1; i >= 0; i--)
            {
                qRes.qValues[ranks[i]] = Math.Min(Math.Min(qRes.qValues[ranks[i]], qRes.qValues[ranks[i + 1]]), 1);
            }
            return qRes;
        }

        /// <summary>
        /// For p-values sorted ascending, the rank is the position plus one plus the count of
        /// following equal values, so ties share the highest rank of their run.
        /// </summary>
        private static uint[] calcPvalueRanks(double[] sortedPVals)
        {
            uint[] pvalueRanks = new uint[sortedPVals.Length];
            for (int i = 0; i < sortedPVals.Length; i++)
            {
                //Foreach next pvals
                for (int j = i + 1; j < sortedPVals.Length && sortedPVals[j] <= sortedPVals[i]; j++)
                {
                    pvalueRanks[i]++;
                }
                pvalueRanks[i] += (uint)i + 1;
            }
            return pvalueRanks;
        }

        private static uint[] calcCScoreRanks(double[] sortedCScores)
        {
            uint[] cScoreRanks = new uint[sortedCScores.Length];
            for (int i = 0; i < sortedCScores.Length; i++)
            {
                // The input is sorted descending, so this loop counts only the following ties.
                for (int j = i + 1; j < sortedCScores.Length && sortedCScores[j] >= sortedCScores[i]; j++)
                {
                    cScoreRanks[i]++;
                }
                cScoreRanks[i] += (uint)i + 1;
            }
            return cScoreRanks;
        }

        private static double estimateNullCountUsingFixedLambda(List<double> pVals, double lambda)
        {
            // Returns 0 for an empty list, or for a lambda within 0.0001 of 1, where the division
            // by 1 - lambda would blow up.
            if (!pVals.Any() || Math.Abs((1 - lambda) - 0) < 0.0001)
                return 0;

            List<double> selectedPvals = pVals.Where(pvalue => pvalue >= lambda).ToList();
            // The fraction of p-values at or above lambda is scaled to the full range, capped at
            // 1, then turned into a count; e.g. 1 of 3 at lambda 0.4 gives 1/3/0.6 ≈ 0.556, times
            // 3 ≈ 1.667.
            double nullCount = (double)selectedPvals.Count / (pVals.Count) / (1 - lambda);
            nullCount = Math.Min(nullCount, 1);
            double countOfNull = nullCount * pVals.Count;

            return countOfNull;
        }

        private static double estimateNullCount(List<double> pVals)
        {
            if (!pVals.Any())
                return 0;
            // Repeats the fixed-lambda estimate over a grid of lambdas from 0 to 0.9.
            ReadOnlyCollection<double> lambdas = new ReadOnlyCollection<double>(new List<double>() { 0, 0.05, 0.1, 0.15, 0.20, 0.25, 0.30, 0.35, 0.4, 0.45, 0.5, 0.55, 0.6, 0.65, 0.7, 0.75, 0.8, 0.85, 0.9 });

            var nullCountEstimates = new List<double>(lambdas.Count);
            foreach (var lambda in lambdas)
            {
                var selectedPVals = pVals.Where(pv => pv >= lambda).ToList();
                double nullCount = (double)selectedPVals.Count / (pVals.Count) / (1 - lambda);
                nullCount = Math.Min(nullCount, 1);
                nullCountEstimates.Add(nullCount * pVals.Count);
            }

            var spline = CubicSpline.InterpolateNatural(lambdas, nullCountEstimates);
            // Evaluates the natural cubic spline at the largest lambda, 0.9; since the spline
            // passes through its knots, this equals the estimate at 0.9.
            double result = spline.Interpolate(lambdas.Max());

            return result;
        }

        private static List<double> calcPvalueFromNullDist(List<double> nulls, List<double> targets, APvalueEstimator pValueEstimator = null)
        {
            // With no estimator given, a normal fit on the null scores is used.
            pValueEstimator = pValueEstimator == null ? new NormalDistributionPValueEstimator() : pValueEstimator;
            List<double> pvals = pValueEstimator.calculatePValues(nulls, targets);
            return pvals;
        }

        public static List<Observation> addQValuesToDataset(double[] qVals, List<Observation> observations)
        {
            List<Observation> tmp = new List<Observation>(observations.Count);
            for (int i = 0; i < observations.Count; i++)
            {
                // qVals must be at least as long as observations and in the same order; each
                // observation is copied with its q-value set.
                tmp.Add(new Observation(observations[i].CScore, qVals[i], observations[i].classification));
            }
            return tmp;
        }
    }
}
