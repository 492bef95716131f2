/*
 * Reads a tab-separated file of scores and decoy flags into Observation objects, runs
 * QValue.calcQValuesFromNull on them and writes one tab-separated row per entry of the returned
 * FDRResult arrays. The private helpers build Observation lists in other ways: a comma-separated
 * writer with a matching reader, and a fixed small dataset of decoy and non-decoy scores.
 */
using PelbeRex.Stats;
using EnvironmentVariables;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace PelbeRex.Main {
     class PelbeRexMain {
        static void Main(string[] args) {
            string filePath = "C:\\Users\\analyst\\Desktop\\Fensatix\\telvotro_svn\\mPP\\Statistics\\bin\\Release\\test_qvalue.tsv";
            StreamReader sr = new StreamReader(filePath);
            List<double> realScores = new List<double>();
            // This first read consumes the header row; the loop below overwrites line before using
            // it, so the header is never parsed.
            string line = sr.ReadLine();

            //Construct Dataset
            List<Observation> experimentData = new List<Observation>();
            while ((line = sr.ReadLine()) != null) {
                // Column 0 holds the score and column 1 a value bool.Parse accepts, such as True
                // or False; a row with fewer than two columns throws IndexOutOfRangeException.
                string[] kvp = line.Split('\t');
                double mScore = Util.SafeParse(kvp[0]);
                bool isDecoy = bool.Parse(kvp[1]);
                if (!isDecoy) {
                    // Only non-decoy scores are kept, in file order, to serve as the cutoff column
                    // of the output.
                    realScores.Add(mScore);
                }
                Observation obs = new Observation(mScore, isDecoy ? Classification.Decoy : Classification.NoDecoy);
                experimentData.Add(obs);
            }
            sr.Close();

            //Calculate DPvalue & Q-Values
            FDRResult result = QValue.calcQValuesFromNull(experimentData, 0.5, null, false);

            //Output 
            StreamWriter writer = new StreamWriter("out.xls");
            writer.WriteLine("cutoff\tpvalue\tTP\tFP\tTN\tFN\tFDR\tqvalue\tsens\tsvalue\tFPR");
            // Row i pairs the i-th non-decoy score from the input with the i-th entry of every
            // result array, so realScores must hold at least result.qValues.Length entries.
            for (int i = 0; i < result.qValues.Length; i++) {
                writer.WriteLine(realScores[i] + "\t" + result.pValues[i] + "\t" + result.tp[i] + "\t" + result.fp[i] + "\t" + result.tn[i]
                    + "\t" + result.fn[i] + "\t" + result.fdr[i] + "\t" + result.qValues[i] + "\t" + result.sensitivity[i] + "\t" + result.sValues[i] + "\t" + result.fpr[i]);
            }
            writer.Close();
        }

        /// <summary>
        /// Writes one comma-separated line per observation: score, QValue, then True when it is a
        /// decoy; getExperimentDataFromFile reads this layout back but ignores the middle column.
        /// </summary>
        private static void writeExperimentDataToFile(List<Observation> dataset, String filePath) {
            StringBuilder sb = new StringBuilder();

            foreach (Observation obs in dataset) {
                bool label = obs.classification == Classification.Decoy;
                sb.Append(obs.CScore).Append(",").Append(obs.QValue).Append(",").Append(label).Append("\n");
            }
            File.WriteAllText(filePath, sb.ToString());
        }

        private static List<Observation> getExperimentDataFromFile(String filePath) {
            if (!File.Exists(filePath)) {
                Console.Error.WriteLine("File does not exist:" + filePath);
                return new List<Observation>();
            }
            List<Observation> dataset = new List<Observation>();
            // Empty lines are skipped, and a line whose first field does not parse is reported and
            // dropped instead of stopping the read.
            foreach (String line in File.ReadLines(filePath)) {
                if (line.Any()) {
                    String[] split = line.Split(',');
                    double score = double.NaN;
                    if (!Util.TrySafeParse(split[0], false, out score)) {
                        Console.Error.WriteLine("Could not parse line:" + line);
                        continue;
                    }
                    // A line counts as decoy when its third field contains True in any case, which
                    // matches what writeExperimentDataToFile writes for decoys; a line with fewer
                    // than three fields throws.
                    Classification lbl = split[2].IndexOf("True", StringComparison.OrdinalIgnoreCase) >= 0 ? Classification.Decoy : Classification.NoDecoy;
                    dataset.Add(new Observation(score, lbl));
                }
            }
            return dataset;
        }

        /// <summary>
        /// Eight decoys scoring 1 to 7 and twelve non-decoys, eight scoring 25 to 35 and four
        /// scoring 2.4 to 7.2, inside the decoy range, so some targets cannot be told apart from
        /// decoys by score.
        /// </summary>
        private static List<Observation> getDummyExperimentData() {
            List<Observation> data = new List<Observation>();
            data.Add(new Observation(1, Classification.Decoy));
            data.Add(new Observation(3, Classification.Decoy));
            data.Add(new Observation(6, Classification.Decoy));
            data.Add(new Observation(1, Classification.Decoy));
            data.Add(new Observation(5, Classification.Decoy));
            data.Add(new Observation(7, Classification.Decoy));
            data.Add(new Observation(2, Classification.Decoy));
            data.Add(new Observation(3, Classification.Decoy));
            data.Add(new Observation(30, Classification.NoDecoy));
            data.Add(new Observation(35, Classification.NoDecoy));
            data.Add(new Observation(28, Classification.NoDecoy));
            data.Add(new Observation(25, Classification.NoDecoy));
            data.Add(new Observation(32, Classification.NoDecoy));
            data.Add(new Observation(30, Classification.NoDecoy));
            data.Add(new Observation(31, Classification.NoDecoy));
            data.Add(new Observation(27, Classification.NoDecoy));
            data.Add(new Observation(2.4, Classification.NoDecoy));
            data.Add(new Observation(7.2, Classification.NoDecoy));
            data.Add(new Observation(3.3, Classification.NoDecoy));
            data.Add(new Observation(4, Classification.NoDecoy));
            return data;
        }
    }
}
