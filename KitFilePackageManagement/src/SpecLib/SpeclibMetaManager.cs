using KitFilePackageManagement.Properties;
using System;
using System.Collections.Generic;

namespace KitFilePackageManagement.SpecLib {
    /// <summary>
    /// Class to handle meta data stored within a kit_file.
    /// Builds a summary info upon construction which/can then be queried/changed by the user.
    /// (Further meta data could be thought of by rearranging the storage vie the _summaryInfo.)
    /// </summary>
    public class SpeclibMetaManager {
        /// <summary>
        /// Kit whose combined metadata is read and rewritten.
        /// </summary>
        KitFileManager kit;
        /// <summary>
        /// Summary text made of key and value pairs joined by the major separator, each pair joined
        /// by the minor separator.
        /// </summary>
        string _summaryInfo;
        
        /// <summary>
        ///  constructor
        /// </summary>
        /// <param name="kitManager">the speclib kit_file to obtain the meta data from</param>
        public SpeclibMetaManager(KitFileManager kitManager) {
            kit = kitManager;
            Dictionary<string, string> meta = kit.getAllCombinedMeta();
            // Loads without saving so that constructing the manager never writes to the kit.
            setSummaryInfo(SpectralLibraryExtension.getKitExperimentSummaryInfo(meta),false);
        }

        /// <summary>
        /// the kit-file's current summary info
        /// </summary>
        /// <returns></returns>
        public string getSummaryInfo() {
            return _summaryInfo;
        }

        /// <summary>
        /// set the kit-file's summary info, and write it to the kit_file if wanted.
        /// </summary>
        /// <param name="summaryInfo"></param>
        /// <param name="saveToKit"></param>
        public void setSummaryInfo(string summaryInfo, bool saveToKit= true) {
            // Saving copies all combined meta, overwrites only the summary key, then saves the
            // whole kit.
            _summaryInfo = summaryInfo;
            if (saveToKit) {
                Dictionary<string, string> newMetaData = new Dictionary<string, string>();
                Dictionary<string, string> metaDataFromKit = kit.getAllCombinedMeta();
                foreach (KeyValuePair<string, string> pair in metaDataFromKit) {
                    newMetaData[pair.Key] = pair.Value;
                }
                newMetaData[SpectralLibraryExtension.KIT_EXPERIMENT_SUMMARY_INFO_KEY] = summaryInfo;
                kit.setExtensiveMetaData(newMetaData);
                kit.save();
            }
        }
        
        /// <summary>
        /// Returns the protein group count of the current speclib, which is stored in the summary info.
        /// </summary>
        /// <returns>the protein group count or -1 if the count is not specified/not available.</returns>
        public int getExperimentProteinGroupCount()
        {
            int r = -1;
            string value = getSpecificSummaryData(SpectralLibraryExtension.KIT_META_PROTEINGROUPCOUNT_KEY);
            // TryParse sets r to 0 on failure, so an unparsable value returns 0, not -1.
            if (value != null && Int32.TryParse(value, out r))
            {
                return r;
            }
            return r;
        }
        /// <summary>
        /// retrieves a specific information from current summary info
        /// </summary>
        /// <param name="key">key corresponding to the requested information</param>
        /// <returns>the sort after value if found, otherwise null</returns>
        public string getSpecificSummaryData(string key) {
            // Returns the first matching key; a pair with no minor separator throws when its key
            // matches.
            if (_summaryInfo != null) {
                string[] fields = _summaryInfo.Split(SpectralLibraryExtension.GENESISOPTIONSMAJORSEPARATOR);
                foreach (string s in fields) {
                    string[] dataPair = s.Split(SpectralLibraryExtension.GENESISOPTIONSMINORSEPARATOR);
                    if (dataPair[0].Equals(key)) {
                        return dataPair[1];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Changes an existing entry, i.e. replaces the values in the summary info with a new value.
        /// </summary>
        /// <param name="newValue">the new protein group count for the current data</param>
        public void setKitProteinGroupCount(string newValue) {
            setSpecificSummaryData(SpectralLibraryExtension.KIT_META_PROTEINGROUPCOUNT_KEY, newValue);
        }

        public void setKitProteinCount(string newValue) {
            setSpecificSummaryData(SpectralLibraryExtension.KIT_META_PROTEINCOUNT_KEY, newValue);
        }

        public void setKitDateTime(string newValue) {
            setSpecificSummaryData(SpectralLibraryExtension.KIT_META_GENERATIONDATE_KEY, newValue);
        }

        public void setKitFragmentCount(string newValue) {
            setSpecificSummaryData(SpectralLibraryExtension.KIT_META_FRAGMENTCOUNT_KEY, newValue);
        }

        public void setKitModifiedPeptideCount(string newValue) {
            setSpecificSummaryData(SpectralLibraryExtension.KIT_META_MODIFIEDPEPTIDECOUNT_KEY, newValue);
        }
        public void setKitPeptideCount(string newValue) {
            setSpecificSummaryData(SpectralLibraryExtension.KIT_META_PEPTIDECOUNT_KEY, newValue);
        }
        public void setKitPrecursorCount(string newValue) {
            setSpecificSummaryData(SpectralLibraryExtension.KIT_META_PRECURSORCOUNT_KEY, newValue);
        }

        /// <summary>
        /// Only replaces a key already present; a missing key or null summary changes nothing and
        /// nothing is saved. A match saves to the kit at once.
        /// </summary>
        private void setSpecificSummaryData(string key, string newValue) {
            if (_summaryInfo != null) {
                string[] fields = _summaryInfo.Split(SpectralLibraryExtension.GENESISOPTIONSMAJORSEPARATOR);
                int index = 0;
                foreach (string s in fields) {
                    string[] dataPair = s.Split(SpectralLibraryExtension.GENESISOPTIONSMINORSEPARATOR);
                    if (dataPair[0].Equals(key)) {
                        dataPair[1] = newValue;
                        fields[index] = String.Join(SpectralLibraryExtension.GENESISOPTIONSMINORSEPARATOR.ToString(), dataPair);
                        setSummaryInfo(String.Join(SpectralLibraryExtension.GENESISOPTIONSMAJORSEPARATOR.ToString(), fields), true);
                        break;
                    }
                    index++;
                }
            }
        }
    }
}
