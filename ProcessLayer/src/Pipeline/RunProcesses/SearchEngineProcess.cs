/*
 * Searches an existing RAW-type file against two calibration kit files in the current user's
 * application-data folder and adds one new precursor per match to the run. Each precursor carries
 * the match's canonical molecule ID, charge and expected retention time. A single apex spectrum
 * holds the measured MS1 retention time; other file types or a missing file add nothing.
 */
using System.Collections.Generic;
using iRT_Search;
using Genesis.TransferObjects;


namespace ProcessLayer.Pipeline.RunProcesses
{
    public class SearchEngineProcess : AbstractRunProcess
    {
        internal override bool execute(ref LcRun run, int runNr)
        {
            if (run.RawFileExists && run.RawFileType == EnvironmentVariables.EnumMassSpecFileTypes.RAW_FILE)
            {
                // Kit paths are fixed below the application-data folder for the current user.
                string appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string[] kitFiles = new string[] {
                    System.IO.Path.Combine(appDataPath, @"Spectronaut\developer_U\iRTKit\V02042014-114705_HRM_Kit_U.kit"),
                    System.IO.Path.Combine(appDataPath, @"Spectronaut\spectral_libraries\HEK_SingleRun_20141203_105529.kit")
                };

                SearchProcess search = new SearchProcess(true, null);
                
                string rawFile = run.RawFileDirectoryPath  + "\\" + run.RawFileName + run.RawFileExtension;
                // Each match describes one peptide with its identifier, canonical molecule ID,
                // charge, expected and measured retention times.
                List<Match> matches = search.search(rawFile, kitFiles, null, null);

                foreach (Match match in matches)
                {
                    Precursor precursor = new Precursor();
                    // The group is built from channel 0 meta of the new precursor; the match's
                    // canonical molecule ID is stored both there and as the precursor's primary
                    // isotope ID.
                    FragmentGroup fragmentGroup = new FragmentGroup(precursor.PrecursorMeta.getChannelMeta(0, true));
                    fragmentGroup.Meta.CanonicalMoleculeID = match.getISSCMID();
                    precursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = match.getISSCMID();
                    precursor.PrecursorMeta.Charge = (byte)match.getISSCharge();
                    // Every calibration precursor is used for regression, with its expected iRT
                    // taken from the match and a RetentionTimePeptide that records whether it
                    // belongs to the HRM kit.
                    precursor.UseForRegression = true;
                    precursor.RtInfo = new RetentionTimePeptide(match.getIdentifier(), (float)match.getiSSRetentionTime(), match.isHRMKitPeptide());
                    precursor.ExpectediRT = (float)match.getiSSRetentionTime();

                    // One spectrum marked as apex carries the measured MS1 retention time, pairing
                    // measured with expected time for each peptide.
                    MS2Spectra spectrum = new MS2Spectra();
                    spectrum.MS1ApexRT = (float)match.getMSRetentionTime();
                    spectrum.IsApex = true;
                    fragmentGroup.addPSM(spectrum);

                    run.addPrecursor(precursor);
                }
            }

            return !abortProcess;
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Searching Calibration Peptides...";
        }

        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= Genesis.TransferObjects.VERSION.RAW;
        }
    }
}
