/*
 * Gives each observation the decoy-to-target ratio over its sorted position and all higher ones,
 * kept monotone, and returns the results in input order.
 */
using System.Collections.Generic;
using System.Linq;

namespace PelbeRex.Stats
{    public class FDR
    {
        private FDR()
        {
        }
        public static List<Observation> CalculateFDR(List<Observation> observationList)
        {
            if (observationList == null || observationList.Count == 0)
            {
                return observationList;
            }

            double posCounter = observationList.Where(obs => obs.classification ==  Classification.NoDecoy).ToList().Count;
            double negCounter = observationList.Count - posCounter;
            // Each observation is paired with its input index before sorting by ascending score,
            // ties ordered by classification, so results can be put back in their original
            // positions.
            var l = observationList
                .Select((observation, i) => new KeyValuePair<Observation, int>(observation, i))
                .OrderBy(observation => observation.Key.CScore)
                .ThenBy(obs => obs.Key.classification)
                .ToList();

            double[] fdrs = new double[l.Count];
            fdrs[0] = negCounter / posCounter;
            // Removing position i - 1 from its counter leaves the ratio for positions i onward,
            // clamped to fdrs[i - 1]; sorted D, T, D, T gives 1, 0.5, 0.5, 0. An infinite or NaN
            // ratio, once no non-decoys remain, keeps the previous value.
            for (int i = 1; i < l.Count; i++) {
                var kvp = l[i - 1];
                if (kvp.Key.classification ==  Classification.Decoy)
                {
                    negCounter--;
                } else {
                    posCounter--;
                }
                double val = negCounter / posCounter;
                fdrs[i] = val < fdrs[i - 1] ? val : fdrs[i - 1];
            }
            Observation[] result = new Observation[l.Count];
            for (int i = 0; i < l.Count; i++)
            {
                result[l[i].Value] = new Observation(l[i].Key.CScore, fdrs[i], l[i].Key.classification);
            }
            return result.ToList();
        }
    }
}
