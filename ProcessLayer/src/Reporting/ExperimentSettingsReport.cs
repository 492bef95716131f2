/*
 * Writes a plain-text report of the settings an experiment was analysed with: a version header,
 * the analysis profile string, the protein databases, the calibration kits and each run's
 * reference peptide data count. generate only derives the file name in the output directory and
 * delegates to export, which accepts any destination path.
 */
namespace ProcessLayer.Reporting
{
    using Genesis.TransferObjects;
    using System.IO;
    using System.Linq;
    using System.Text;
    using EnvironmentVariables;
    using ReportManager;
    using System;
    using ProcessLayer.AnalysisProperties;
    using ReportableInterface;

    public class ExperimentSettingsReport
    {
        public void generate(string outDirectory, Experiment exp)
        {
            Util.getTimeStampString();
            // FROM_GUI adds no timestamp or experiment-name prefix, so before file-name cleanup
            // the name reads SettingsSchema_ followed by the schema name and .txt.
            string name = outDirectory + "/" + ReportUtil.getExperimentReportName(exp, "SettingsSchema", ReportingTriggerType.FROM_GUI, exp.AnalysisProfile.getSchemaName(), ".txt");
            export(name, exp);
        }

        public void export(string dest, Experiment exp)
        {
            // An existing file at dest is overwritten.
            StreamWriter sw = new StreamWriter(dest);
            sw.WriteLine("Genesis " + GenesisEnvironmentUtil.Util.getFullExecuteableVersion(true) + "\n");

            sw.Write(getSettingsInfoString(exp));
            sw.WriteLine();
            sw.WriteLine("Protein database(s) used:");
            // The section headings are written even when the database or kit list is null; only
            // their entries are skipped.
            if (exp.ManagedFastaFiles != null)
                foreach (ProteomicsTools.TransferObjects.ManagedFASTAFile f in exp.ManagedFastaFiles)
                {
                    sw.WriteLine(f.Name);
                }
            sw.WriteLine();
            sw.WriteLine("Calibration kits used:");
            if (exp.KitsUsed != null)
                foreach (string k in exp.KitsUsed)
                {
                    sw.WriteLine(k);
                }
            sw.WriteLine();
            sw.WriteLine("Run reference data count:");
            foreach (LcRun run in exp)
            {
                sw.WriteLine(run.RawFileName + ": " + run.ReferencePeptideDataCount);
            }
            sw.Flush();
            sw.Close();
        }

        public string getSettingsInfoString(Experiment exp)
        {
            StringBuilder sb = new StringBuilder();
            // AnalysisProfile must be an AnalysisPropertiesProfile or the cast throws
            // InvalidCastException; the first line uses the profile's ToString.
            sb.Append("Settings Used: " + (AnalysisPropertiesProfile)exp.AnalysisProfile + Environment.NewLine);
            sb.Append(((AnalysisPropertiesProfile)exp.AnalysisProfile).makeProfileString());
            return sb.ToString();
        }

        public void abort()
        {
        }

        public string GetName()
        {
            return "Experiment Settings Report";
        }
    }
}
