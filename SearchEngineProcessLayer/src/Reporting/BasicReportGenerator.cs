/*
 * Writes tab-separated PSM reports, either as one file per super run or as one file for a whole
 * experiment. Both generate overloads go through writePSMsForOneSuperRun. It loads the run's PSMs
 * from the store, writes a header, and writes a row for each PSM of every precursor that passes
 * protein FDR and is not a decoy. It then clears the PSMs from memory again. The header's scan
 * columns depend on whether the data manager reports AB Sciex data. Each row's scan columns depend
 * on whether the PSM has a non-negative scan event.
 */
using SearchEngine_TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.Caching;

namespace SearchEngineProcessLayer.Reporting
{
    public class BasicReportGenerator : IReportGenerator
    {

        public void generate(string outDirectory, SuperRun superRun)
        {
            StreamWriter streamWriter = new StreamWriter(outDirectory + "\\" + "Basic run report" + superRun.ID +".txt");
            writePSMsForOneSuperRun(streamWriter, superRun);
            streamWriter.Close();

        }

        /// <summary>
        /// All super runs go into one file, and the header is written again before each run's rows.
        /// </summary>
        public void generate(string outDirectory, Experiment exp)
        {
            StreamWriter streamWriter = new StreamWriter(outDirectory + "\\" + "Basic experiment report.txt");

            foreach (SuperRun superRun in exp.runs)
            {
                writePSMsForOneSuperRun(streamWriter, superRun);
            }

            streamWriter.Close();
        }

        public void writeHeader(StreamWriter sw, SuperRun run)
        {
            string header = "Run ID" + "\t";
            // AB Sciex data gets two scan columns, scan index and scan event; other data gets one
            // id column.
            if (!DataManager.callOpenManager(run, DataManagerLoadingType.FULL).isAbSciex)
                header += "MS/MS id" + "\t"; 
            else
                header += "MS/MS scan index" + "\t" + "MS/MS scan event" + "\t";

            header += "Sequence" + "\t"
                        + "CMID" + "\t"
                        + "Scan MZ" +"\t"
                        + "Scan charge" +"\t"
                        + "Scan mass" + "\t"
                        + "Theoretical MZ" + "\t"
                        + "Theoretical mass" + "\t"
                        + "Score" + "\t"
                        + "RT" + "\t"
                        + "Protein grouping" + "\t"
                        + "Search" + "\t"
                        + "isDecoy" + "\t"
                        + "WithinProteinFDR";
            sw.WriteLine(header);
        }

        public string GetName()
        {
            return "Basic Report";
        }

        private void writePSMsForOneSuperRun(StreamWriter sw, SuperRun superRun)
        {
            StoreManager.LoadPSMs(superRun);


            writeHeader(sw, superRun);
            string psmString = "";

            // Decoy precursors and precursors outside the protein FDR produce no rows.
            foreach (Precursor precursor in superRun.getPrecursors())
            {
                if (precursor.Meta.WithinProteinFDR && ! precursor.IsDecoy)
                {
                    foreach (PSM psm in precursor.getPSMs())
                    {
                        // MS2 event printout
                        List<int> scanEventCollection;
                        // A non-negative ScanEvent is written as a second scan value after the
                        // scan number; a negative one leaves only the scan number.
                        if (psm.ScanEvent >= 0)
                            scanEventCollection = new List<int>() { psm.MS2ScanNumber, psm.ScanEvent };
                        else
                            scanEventCollection = new List<int>() { psm.MS2ScanNumber };



                        // Keeps only the file name of the raw path.
                        string rawFileName = System.IO.Path.GetFileName(superRun.rawFilePath);
                        // The row starts with the raw file's name, without its directory, in the
                        // Run ID column.
                        psmString = rawFileName + "\t";
                        for (int i = 0; i< scanEventCollection.Count; i++)
                        {
                            psmString += scanEventCollection[i] + "\t";
                        }
                        string strippedSequence = psm.Precursor.StrippedSequence;
                        double score = psm.Score;
                        double fgMonoisotopicMZ = psm.FragmentGroup.MonoisotopicMZ;
                        // Theoretical mass comes from the fragment group's monoisotopic m/z, while
                        // scan mass below comes from the measured m/z; both use the precursor
                        // charge.
                        double mass = ProteomicsTools.MSAlgorithms.MSUtil.getMass(fgMonoisotopicMZ, psm.Precursor.Charge);

                        psmString += strippedSequence +"\t"
        + psm.FragmentGroup.CMID + "\t"
        + psm.MeasuredMZ + "\t"
        + psm.Precursor.Charge + "\t"
        + ProteomicsTools.MSAlgorithms.MSUtil.getMass(psm.MeasuredMZ,psm.Precursor.Charge) + "\t"
        + fgMonoisotopicMZ + "\t"
        + mass + "\t"
        + score + "\t"
        + psm.MS1RT + "\t"
        + printNewProtGroups(psm.Precursor) + "\t"
        + psm.search + "\t"
        + psm.Precursor.Meta.ProteinGroups[0].IsDecoy + "\t"
        + psm.Precursor.Meta.WithinProteinFDR + "\t"
        + psm.Precursor.Meta.IsQCPeptide;

                        sw.WriteLine(psmString);
                    }
                }

            }
            // Releases the PSMs loaded at the start of this method.
            StoreManager.ClearPSMsFromRAM(superRun);
        }

        /// <summary>
        /// Joins the inference ids within each group with ";" and the groups with "|", so groups
        /// [[A,B],[C]] give "A;B|C". An empty grouping gives an empty string.
        /// </summary>
        private string printProtGroups(Precursor p)
        {
            List<List<ProteomicsTools.TransferObjects.Interfaces.IProtein>> prots = p.ProteinGrouping;
            string[] arr = new string[prots.Count];
            for(int i = 0; i < prots.Count; i++)
            {
                List<string> tmp = new List<string>();
                foreach(var prot in prots[i])
                {
                    tmp.Add(prot.InferenceId);
                }
                arr[i] = string.Join(";", tmp);
            }

            return string.Join("|", arr);

        }

        /// <summary>
        /// Uses the same format as printProtGroups but reads the groups from Meta.ProteinGroups; it
        /// fills the Protein grouping column.
        /// </summary>
        private string printNewProtGroups(Precursor p)
        {
            List<AProteinGroup> prots = p.Meta.ProteinGroups;
            string[] arr = new string[prots.Count];
            for (int i = 0; i < prots.Count; i++)
            {
                List<string> tmp = new List<string>();
                foreach (ATargetProtein prot in prots[i])
                {
                    tmp.Add(prot.InferenceId);
                }
                arr[i] = string.Join(";", tmp);
            }

            return string.Join("|", arr);
        }

    }
}
