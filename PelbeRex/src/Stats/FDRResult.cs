/*
 * Holds per-target results of the q-value computation: parallel arrays of length n, indexed like
 * the target list passed in, plus the estimated null and non-null counts. calcQvaluesFromPvalues
 * fills every array except pep, which doCalculatePEP fills only when PEP is requested.
 */
using System;

namespace PelbeRex.Stats
{
    [Serializable()]
    public class FDRResult
    {
        public double[] qValues;
        public double[] pValues;
        public double[] sValues;
        public double[] sensitivity;
        public double[] fdr;
        public double[] fpr;
        public double[] tp;
        public double[] fp;
        public double[] tn;
        public double[] fn;
        public double[] pep;

        /// <summary>
        /// numFalse is the estimated number of null targets, truncated to int; numTrue is n minus
        /// that.
        /// </summary>
        public int numFalse;
        public int numTrue;
        public int n;

        public FDRResult(int n)
        {
            this.qValues = new double[n];
            this.pValues = new double[n];
            this.sValues = new double[n];
            this.sensitivity = new double[n];
            this.tp = new double[n];
            this.fp = new double[n];
            this.fdr = new double[n];
            this.fpr = new double[n];
            this.tn = new double[n];
            this.fn = new double[n];
            this.pep= new double[n];

            this.n = n;
        }
    }
}
