/*
 * For QC experiments, writes the data of every run that has metadata and was not aborted into a
 * folder per instrument, registering the instrument first. The instrument ID joins the cleaned
 * serial number and model. Each run gets an ID built from its acquisition time, the current time
 * and its raw file name.
 */
using ProcessLayer.AnalysisProperties;
using PropertiesManagerNS;
using System;
using ProteomicsTools.Data;
using GenesisEnvironmentUtil;
using EnvironmentVariables;
using QualityControl.QCWriter;
using Genesis.TransferObjects;
using QualityControl.Enums;
using QualityControl;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class SaveValidatedQcData : AbstractExperimentProcess
    {
        internal override void execute(ref Genesis.TransferObjects.Experiment e)
        {
            if (e.IsQcExperiment)
            {
                foreach (LcRun run in e)
                {
                    if (run.MetaData != null)
                    {
                        if (!run.Abort)
                        {
                            string InstrumentModel = checkString(run.MetaData.InstrumentName);
                            string InstrumentSn = checkString(run.MetaData.InstrumentSerialNumber);
                            string InstrumentID = InstrumentSn + InstrumentModel;

                            QualityControl.QCManager.getInstance().addInstrument(InstrumentID, InstrumentModel);

                            string QCLiveFolder = QualityControl.QCManager.getInstance().getInstrumentsPath() + @"/" + InstrumentID;
                            // DateTime.Parse throws if the acquisition date text cannot be parsed,
                            // and the exception leaves the remaining runs unwritten.
                            DateTime acquiredTime = DateTime.Parse(run.MetaData.AcquisitionDate);
                            // The last four characters of the raw file name are cut off, so
                            // "sample.raw" gives "sample".
                            string runID = EnvironmentVariables.Util.getTimeStampString(acquiredTime) + "_" + EnvironmentVariables.Util.getTimeStampString() + "_" +
                                run.RawFileName.Substring(0, run.RawFileName.Length - 4);


                            QcWriter qcWriter = new QcWriter(SoftwareVersionType.EncyclopiaPublish, QCLiveFolder);

                            string instRunID = run.getParent().TimeStamp + "_" + run.getParent().getExperimentName();

                            qcWriter.saveQcData(run, runID, run.RawFileName.Substring(0, run.RawFileName.Length - 4), MethodType.Survey, "",
                                acquiredTime, typeof(QcEnum), instRunID);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, so "SN-01 a" becomes "SN01a"; a string with none of
        /// them gives an empty result.
        /// </summary>
        private string checkString(string s)
        {
            string s1 = "";
            foreach (char c in s)
            {

                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    s1 += c.ToString();
                }
            }
            return s1;
        }

        public override void abort()
        {
            
        }
        
        public override string getName()
        {
            return "Writing Qc Data...";
        }

        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.EncyclopiaPublish;
        }
    }
}
