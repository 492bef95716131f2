/*
 * Fits a mixture of normal distributions to weighted one-dimensional data by
 * expectation–maximization and prints the fitted parameters. The data is a 2×n array: row 0 holds
 * positions and row 1 holds per-position weights. Seeds are column indices, either given or spaced
 * evenly. buildInitialDistributions cuts the columns into buckets around the seeds and fits a
 * starting BasicNormalDistribution to each bucket. train then runs twenty EM rounds that refit
 * componentModels[0] and componentModels[1] with one mixing weight, so it needs at least two
 * components.
 */
using System;

namespace PelbeRex.Stats
{
    public class GaussMixtureModel
    {
        /// <summary>
        /// Column j is one observation: data[0,j] is its position and data[1,j] is the weight that
        /// every sum in train multiplies it by.
        /// </summary>
        float[,] data;
        /// <summary>
        /// Column indices into data, sorted ascending, so that buildInitialDistributions can put
        /// bucket bounds at midpoints between neighbouring seeds.
        /// </summary>
        int [] seeds;
        int components = 1;
        BasicNormalDistribution[] componentModels;
        float[] weights;

        /// <summary>
        /// Sorts the caller's array in place and keeps it. The chained constructor has already
        /// sized the component arrays from seeds.Length.
        /// </summary>
        public GaussMixtureModel(float[,] data, int[] seeds): this(data, seeds.Length)
        {
            Array.Sort(seeds);
            this.seeds = seeds;
        }

        /// <summary>
        /// Leaves seeds null, so train derives evenly spaced seeds first.
        /// </summary>
        public GaussMixtureModel(float[,] data, int components)
        {
            this.data = data;
            this.components = components;
            componentModels = new BasicNormalDistribution[components];
            weights = new float[components];

        }
        public void train()
        {
            if(seeds == null)
            {
                determineSeeds();
            }

            buildInitialDistributions();
            // Mixing weight of component 1; component 0 gets 1 − weight1. It starts at one half,
            // and the weights array is not consulted.
            float weight1 = 0.5f;
            float[] responsibilities = new float[data.GetLength(1)];

            for(int i = 0; i < 20; i++)
            {

                float num1 = 0f, den1 = 0f, num2 = 0f, den2 = 0f, nc = 0f;

                // Runs the E-step and collects the sums in one pass. responsibilities[j] is
                // component 1's share of the weighted f values at data[0,j]. Every sum is scaled
                // by the column weight, so den1 and den2 are effective counts and nc is the total
                // weight.
                for(int j = 0; j < data.GetLength(1); j++)
                {
                    responsibilities[j] = weight1 * (float) componentModels[1].f(data[0,j])/((1f - weight1) * (float) componentModels[0].f(data[0,j]) + weight1 * (float)componentModels[1].f(data[0,j]));
                    num1 += ((1f - responsibilities[j])*(data[1,j] * data[0,j]));
                    num2 += (responsibilities[j] * data[1,j] * data[0,j]);
                    den1 += ((1 - responsibilities[j])* data[1,j]);
                    den2 += (responsibilities[j] * data[1,j]);
                    nc += data[1,j] ;
                }
                float m1 = num1 / den1;
                float m2 = num2 / den2;
                num1 = 0f;
                num2 = 0f;

                // Variances are taken around the new means m1 and m2, and den1 and den2 are reused
                // as divisors.
                for(int j = 0; j < data.GetLength(1); j++)
                {
                    num1 += (1f - responsibilities[j])*((data[0,j] - m1)*(data[0,j]-m1))*data[1,j];
                    num2 += (responsibilities[j])*((data[0,j] - m2)*(data[0,j]-m2))*data[1,j];
                }

                float sd1 = (float) Math.Sqrt(num1/den1);
                float sd2 = (float) Math.Sqrt(num2/den2);
                // The new mixing weight is component 1's share of the total weight, e.g. den2 =
                // 300 of nc = 1000 gives 0.3.
                weight1 = den2/nc;
                componentModels[0] = new BasicNormalDistribution(m1, sd1);
                componentModels[1] = new BasicNormalDistribution(m2, sd2);
                Console.WriteLine(m1 + "   " + sd1 + "   -   " + m2 + "   " + sd2 + "  Weight: " +weight1);
            }   
        }

        /// <summary>
        /// Sums, over all columns, the column weight times log10 of the mixture of the two P
        /// values. responsibilities supplies only the column count.
        /// </summary>
        float getLogLikelihood(float[] responsibilities, float weight)
        {
            float l = 0f;
            for(int i = 0; i < responsibilities.Length; i++)
            {
                l += (float) Math.Log10((1 - weight)* (float) componentModels[0].P(data[0,i]) + weight * (float) componentModels[1].P(data[0,i]))*data[1,i];
            }
            return l;
        }

        void determineSeeds()
        {
            // Integer division spaces the seeds evenly inside the columns, e.g. 38 columns and 2
            // components give stepSize 12 and seeds 12 and 24.
            int stepSize = data.GetLength(1) / (components + 1);
            seeds = new int[components];
            for(int i = 1; i <= components; i++)
            {
                seeds[i - 1] = stepSize * i;
            }
        }

        void buildInitialDistributions()
        {
            float[][,] buckets = new float[components][,];

            for(int i = 0; i < components; i++)
            {
                // Bucket bounds are midpoints between neighbouring seeds; the first bucket starts
                // at column 0 and the last ends at the final column. With seeds 12 and 24 over 38
                // columns, the buckets are 0–18 and 18–37, and they share column 18.
                int start = i == 0 ? 0 : (seeds[i - 1] + seeds[i]) >> 1;
                int end = i == components - 1 ? data.GetLength(1) - 1: (seeds[i + 1] + seeds[i]) >> 1;
                buckets[i] = new float[2, end - start + 1];
                // The array is row-major, so row 0's slice starts at element start and row 1's
                // slice at cols + start. Each BlockCopy fills one row of the bucket.
                Buffer.BlockCopy(data, start * sizeof(float), buckets[i], 0, buckets[i].GetLength(1) * sizeof(float));
                Buffer.BlockCopy(data, (data.GetLength(1) + start) * sizeof(float), buckets[i], buckets[i].GetLength(1) * sizeof(float), buckets[i].GetLength(1) * sizeof(float));
                componentModels[i] = new BasicNormalDistribution(buckets[i]);
                // Sets even starting weights, e.g. 0.5 each for two components.
                weights[i] = 1f / components;
            }
        }

        public static void Main(string[] args)
        {
            float[,] data = new float[,] { {42.37962f,42.43650f, 42.49338f,42.55025f,42.60713f, 42.66402f, 42.72090f, 42.77777f, 42.83465f, 42.89153f, 42.94842f , 43.00530f, 43.06217f, 43.11905f, 43.17593f, 43.23281f, 43.28968f, 43.34657f, 43.40345f, 43.46033f , 43.51722f, 43.57409f, 43.63097f , 43.68785f,  43.74473f,  43.80162f,  43.85848f, 43.91537f, 43.97225f, 44.02913f, 44.08602f, 44.14288f, 44.19977f, 44.25665f, 44.31353f,  44.37040f, 44.42728f, 44.48417f},
            {82f, 112f,  186f,  315f,  385f,  572f,  854f,  1041f,  1050f,  1167f,  1149f,  1355f,  1531f,  1417f,  1452f,  1261f,  725f,  510f,  478f,  482f,  605f,  770f,  759f,  1057f,  886f,  842f,  723f,  660f,  354f,  250f,  186f,  209f,  178f,  208f,  218f,  102f,  112f,  82f} };
            // Fits two components to the sample table, whose row 0 holds positions and row 1 holds
            // weights.
            GaussMixtureModel model = new GaussMixtureModel(data, 2);
            model.train();
        }
    }
}
