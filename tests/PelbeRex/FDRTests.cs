/*
 * Checks two false-discovery-rate routines of PelbeRex.Stats on small hand-built lists of scored
 * target and decoy observations. One derives p-values and q-values from a null fitted to the decoy
 * scores, the other turns a score-ordered list into running q-values.
 */
using System.Collections.Generic;
using System.Linq;
using PelbeRex.Stats;
using Xunit;

namespace Tests.PelbeRex
{
    public class FDRTests
    {
        [Fact]
        public void QValuesFromDecoyNull()
        {
            // Decoys 1..5 give a normal null with mean 3 and sd sqrt(2.5); one of the three target
            // p-values lies above lambda 0.5, so the null count is 2.
            var obs = new List<Observation>
            {
                new Observation(10, Classification.NoDecoy), new Observation(1, Classification.Decoy),
                new Observation(2, Classification.NoDecoy), new Observation(2, Classification.Decoy),
                new Observation(3, Classification.Decoy), new Observation(6, Classification.NoDecoy),
                new Observation(4, Classification.Decoy), new Observation(5, Classification.Decoy),
            };

            FDRResult result = QValue.calcQValuesFromNull(obs, 0.5, null, false);

            // Only the three NoDecoy observations get a q-value; the five decoys serve as the null
            // only.
            Assert.Equal(3, result.qValues.Length);
            Assert.Equal(2, result.numFalse);
            // Targets in input order: 10, 2, 6.
            Assert.Equal(9.546919845238154e-06, result.qValues[0], 9);
            // The three-argument Assert.Equal rounds both doubles to the given number of decimal
            // places before comparing them.
            Assert.Equal(0.4909702477114873, result.qValues[1], 6);
            Assert.Equal(0.028889785561798637, result.qValues[2], 6);
            // P-values follow the same input order, so index 1 is the score-2 target: at 0.736 it
            // is the one target lying above lambda 0.5.
            Assert.Equal(0.736455371567231, result.pValues[1], 6);
        }

        [Fact]
        public void CalculateFDRKeepsInputOrderWithRunningMinimum()
        {
            var obs = new List<Observation>
            {
                new Observation(10, Classification.NoDecoy), new Observation(9, Classification.NoDecoy),
                new Observation(8, Classification.Decoy), new Observation(7, Classification.NoDecoy),
                new Observation(6, Classification.Decoy),
            };

            List<Observation> fdr = FDR.CalculateFDR(obs);

            // The result keeps the order of the input and does not re-sort it.
            Assert.Equal(new double[] { 10, 9, 8, 7, 6 }, fdr.Select(o => o.CScore));
            // The expected values are decoys over targets at or above each score (8: 1/2, 7: 1/3,
            // 6: 2/3), with the minimum carried up from lower scores, so 8 takes 7's 1/3.
            Assert.Equal(new[] { 0, 0, 1 / 3.0, 1 / 3.0, 2 / 3.0 }, fdr.Select(o => o.QValue));
        }
    }
}
