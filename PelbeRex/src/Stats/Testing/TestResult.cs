/*
 * Stores test results in two levels: TestResult maps a condition group id to a
 * ConditionGroupResult, which maps condition A, then condition B, to one Result. Each group also
 * keeps a flat list of every Result in the order it was added. Adding the same group and condition
 * pair twice replaces the entry found by lookup, but both Results stay in the flat list. Lookups
 * never throw on unknown keys: a single lookup returns null and a list lookup returns an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelbeRex.Stats.Testing
{
    public class TestResult
    {
        Dictionary<string, ConditionGroupResult> scores = new Dictionary<string, ConditionGroupResult>();

        public void addScore(string id, double averageObervationGroupResponseA, double averageObervationGroupResponseB, string conditionGroupId, string conditionA, string conditionB, double meanA, double sigmaA, double tstatistic, double pValue)
        {
            // The group entry is created on first use, so callers need not register groups before
            // adding scores.
            ConditionGroupResult scor;
            if(!scores.TryGetValue(conditionGroupId, out scor))
            {
                scor = new ConditionGroupResult();
                scores.Add(conditionGroupId, scor);
            }

            // The argument order differs from this method's own parameters; the condition names
            // come before the two averages here.
            scor.addScore(id, conditionA, conditionB, averageObervationGroupResponseA, averageObervationGroupResponseB, meanA, sigmaA, tstatistic, pValue);
        }

        public Result getResult(string conditionGroupId, string conditionA, string conditionB)
        {
            ConditionGroupResult scor;
            if (scores.TryGetValue(conditionGroupId, out scor))
            {
                return scor.getResult(conditionA, conditionB);
            }
            return null;
        }
        public List<Result> getResult(string conditionGroupId, string conditionA)
        {
            ConditionGroupResult scor;
            var results = new List<Result>();
            if (scores.TryGetValue(conditionGroupId, out scor))
            {
                // This returns the group's own list; the empty list made above is returned only
                // when the group is unknown.
                return scor.getResult(conditionA);
            }
            return results;
        }
        public List<Result> getResults()
        {
            var results = new List<Result>();
            // Results are concatenated group by group in dictionary enumeration order, into a new
            // list on each call.
            foreach (KeyValuePair<string, ConditionGroupResult> scor in scores)
            {
                results.AddRange(scor.Value.getResults());
            }
            return results;
        }
    }
    public class ConditionGroupResult
    {
        Dictionary<string, Dictionary<string, Result>> scores = new Dictionary<string, Dictionary<string, Result>>();
        List<Result> allResults = new List<Result>();
        internal void addScore(string id, string conditionA, string conditionB, double averageObervationGroupResponseA, double averageObervationGroupResponseB, double meanA, double sigmaA, double tstatistic, double pValue)
        {
            Dictionary<string, Result> scoreB;
            if (!scores.TryGetValue(conditionA, out scoreB))
            {
                scoreB = new Dictionary<string, Result>();
                scores.Add(conditionA, scoreB);
            }
            var r = new Result();
            r.AverageLog2FoldChange = (float)meanA;
            r.Sigma = (float)sigmaA;
            r.Tstatistic = (float)tstatistic;
            r.Pvalue = pValue;
            // Interning lets the many Results that name the same condition share one string
            // instance.
            r.ConditionA = String.Intern(conditionA);
            r.ConditionB = String.Intern(conditionB);
            // Response A becomes the denominator and response B the numerator of
            // GroupResponseLog2Ratio.
            r.AverageObervationGroupResponseDenom = (float)averageObervationGroupResponseA;
            r.AverageObervationGroupResponseNum = (float)averageObervationGroupResponseB;
            r.Id = id;

            // The indexer overwrites an existing Result for the same condition pair instead of
            // throwing, as Add would.
            scoreB[conditionB] = r;
            allResults.Add(r);
        }

        internal List<Result> getResults()
        {
            // The internal list itself is returned, so changes a caller makes to it change this
            // group's stored results.
            return allResults;
        }

        internal Result getResult(string conditionA, string conditionB)
        {
            Dictionary<string, Result> scoreB;
            Result score;

            if (scores.TryGetValue(conditionA, out scoreB))
            {
                if (scoreB.TryGetValue(conditionB, out score))
                {
                    return score;
                }
            }
            return null;
        }
        internal List<Result> getResult(string conditionA)
        {
            var results = new List<Result>();
            Dictionary<string, Result> scoreB;

            if (scores.TryGetValue(conditionA, out scoreB))
            {
                results.AddRange(scoreB.Values.ToList());
            }

            return results;
        }
    }

    public class Result
    {
        public Result()
        {
            // Both values start as NaN so a Result never tested or corrected reads as NaN rather
            // than zero.
            Qvalue = double.NaN;
            Pvalue = double.NaN;
        }

        public string ConditionA { get; set; }
        public string ConditionB { get; set; }
        public float AverageLog2FoldChange { get; set; }
        /// <summary>
        /// Gives log2 of Num over Denom, e.g. Num 8 and Denom 2 give fold 4 and 2.0; a zero or NaN
        /// fold gives NaN.
        /// </summary>
        public double GroupResponseLog2Ratio { get { var fold = AverageObervationGroupResponseNum / AverageObervationGroupResponseDenom; return (fold != 0 && !double.IsNaN(fold)) ? Math.Log(fold, 2) : double.NaN; } }
        public float Sigma { get; set; }
        public float AverageObervationGroupResponseNum { get; set; }
        public float AverageObervationGroupResponseDenom { get; set; }
        public float Tstatistic { get; set; }
        public double Pvalue { get; set; }
        public double Qvalue { get; set; }
        public string Id { get; set; }
    }
}
