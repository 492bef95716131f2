/*
 * Tallies how the fragment annotations in the "Matches" column of a tab-separated identification
 * table relate to each other within each row. The question is whether an ammonia-loss, water-loss
 * or starred annotation appears next to its plain counterpart in the same row. Each
 * semicolon-separated annotation is classified by exact string lookups against the other
 * annotations of its row. Eight counters are printed to the console at the end.
 */
using EnvironmentVariables;
using System;
using System.Linq;

namespace SearchEngineProcessLayer.TestClasses
{
    class CountFragmentIons
    {
        /// <summary>
        /// Counts are per annotation, not per row. For example, a row "y3;y3-NH3;b2*" adds one to
        /// the NH3 with-and-without counter because y3 is present, and one to the phospho only-loss
        /// counter because b2 is absent.
        /// </summary>
        public static void DoCountFragmentIons()
        {
            //checking the number of fragment ions that have -17 or -18 with or without (either would be fine detection wise) losses

            int nh3WithAndWithoutLoss = 0;
            int nh3OnlyLoss = 0;
            int nh3Phospho = 0;
            int h2oWithAndWithoutLoss = 0;
            int h2oOnlyLoss = 0;
            int h2oPhospho = 0;
            int phosphoWithAndWithoutLoss = 0;
            int phosphoOnlyLoss = 0;
          
            
            System.IO.StreamReader sr = new System.IO.StreamReader("S:\\Arch_Proj\\Int_Proj\\390_SearchEngine_SecondBenchmarkToMQ\\MQ_Data_NoSiteDecoyFraction\\02_Phospho\\combined\\txt\\msms.txt");
            string a = sr.ReadLine();
            string[] headerSplit = a.Split('\t');
            int indexMatches = -1;
            // If several header cells equal "Matches", the last one wins, because the loop does
            // not stop at the first hit.
            for (int i = 0; i < headerSplit.Length; i++)
            {
                if (headerSplit[i].Equals("Matches"))
                {
                    indexMatches = i;
                }
            }
            while ((a = sr.ReadLine()) != null)
            {
                // The column is read by the index found in the header, so each data row is
                // expected to have at least that many tab fields.
                string currentString = a.Split('\t')[indexMatches];
                string[] currentSplit = currentString.Split(';');
                foreach (string s in currentSplit)
                {
                    
                    
                    // The branches are tested in this order, so an annotation carrying both a loss
                    // suffix and a star is counted only under the loss it contains.
                    if (s.Contains("-NH3"))
                    {
                        // The base ion is everything before the first hyphen. Contains on the
                        // string array is LINQ's exact element match, so "y3" matches only a
                        // separate "y3" entry, not "y13".
                        string stringpart = s.Substring(0, s.IndexOf('-'));
                        bool a1 = currentSplit.Contains(stringpart);
                          
                        if (a1)
                        {
                            nh3WithAndWithoutLoss++;
                        }
                        else
                        {
                            // When the plain base ion is missing, a starred base ion in the same
                            // row sends the count to the phospho bucket. Only when neither exists
                            // is the annotation counted as a pure loss.
                            bool a2 = currentSplit.Contains(stringpart + "*");
                            if (a2)
                            {
                                nh3Phospho++;
                            }
                            else
                            {
                                nh3OnlyLoss++;
                                
                            }
                        }
                    }
                    else if (s.Contains("-H2O"))
                    {
                        string stringpart = s.Substring(0, s.IndexOf('-'));
                        bool a1 = currentSplit.Contains(stringpart);
                        if (a1)
                        {
                            h2oWithAndWithoutLoss++;
                        }
                        else
                        {
                            bool a2 = currentSplit.Contains(stringpart + "*");
                            if (a2)
                            {
                                h2oPhospho++;
                            }
                            else
                            {
                                h2oOnlyLoss++;
                            }
                        }
                    }
                    else if (s.Contains("*"))
                    {
                        // For starred entries the base is the text before the star, and there is
                        // no third case: a missing plain ion always counts as phospho only-loss.
                        string stringpart = s.Substring(0, s.IndexOf('*'));
                        bool a1 = currentSplit.Contains(stringpart);
                        if (a1)
                        {
                            phosphoWithAndWithoutLoss++;
                        }
                        else
                        {
                            phosphoOnlyLoss++;
                        }
                    }
                }
                
                    
            }

            Console.WriteLine("NH3 with and without loss: " + nh3WithAndWithoutLoss);
            Console.WriteLine("NH3 only loss: " + nh3OnlyLoss);
            Console.WriteLine("NH3 loss and phospho: " + nh3Phospho);
            Console.WriteLine("H2O with and without loss: " + h2oWithAndWithoutLoss);
            Console.WriteLine("H2O only loss: " + h2oOnlyLoss);
            Console.WriteLine("H2O loss and phospho: " + h2oPhospho);
            Console.WriteLine("Phospho with and without loss: " + phosphoWithAndWithoutLoss);
            Console.WriteLine("Phospho only loss: " + phosphoOnlyLoss);
        }
    }
}
