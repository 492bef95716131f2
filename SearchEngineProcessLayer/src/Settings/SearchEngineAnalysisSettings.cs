/*
 * Holds the peptide search settings as a persisted, user-selectable profile of typed properties,
 * grouped into sequence, labeling, modification, search space and search sections. getInstance
 * builds the enzyme catalog before constructing the shared instance, and a schema name loads a
 * stored copy instead. The getters turn raw property values into the objects the search needs:
 * enzyme lists, modification objects resolved through ModificationManager, and one label array per
 * active channel. LabelingApplied, LabelsInChannel and SelectModifications are nested option
 * objects. The last two keep their autofill choices in step with ModificationManager by
 * subscribing to its creation and database-change events.
 */
using Digestion;
using Enzyme = Digestion.Enzyme;
using ModificationDesigner;
using PropertiesManagerNS;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SearchEngineProcessLayer.Settings
{
    public class SearchEngineAnalysisSettings : AbstractPropertiesProfile
    {
        #region Variables
        /// <summary>
        /// Casts -1 into the version enum and passes it as the version argument of every property
        /// here and in the helper classes below.
        /// </summary>
        internal const EnvironmentVariables.SoftwareVersionType UnspecifiedVersion = (EnvironmentVariables.SoftwareVersionType)(-1);

        private static SearchEngineAnalysisSettings instance;
        /// <summary>
        /// Each field carries a CollectionProperty attribute whose first two arguments name its
        /// section; fields sharing those arguments form one group.
        /// </summary>
        [CollectionProperty("Sequences", "01_Sequences", true)]
        EnumProperty digestType = new EnumProperty(DigestionMode.FULLY_SPECIFIC, "Digest type");
        [CollectionProperty("Sequences", "01_Sequences", true)]
        BoolProperty toggleNtermM = new BoolProperty(true, "Toggle N-terminal M");
        [CollectionProperty("Sequences", "01_Sequences", true)]
        StringMultiSelectProperty digestRule = new StringMultiSelectProperty(new string[] { Enzyme.EnzymeManager.TRYPSINP_KEY}, "Digest Rule", "Protease(s) for digesting the proteins", Enzyme.EnzymeManager.getInstance().getAllEnzymeNames());
        [CollectionProperty("Sequences", "01_Sequences", true)]
        IntProperty missedCleavages = new IntProperty(2, "Missed cleavages", "Maximum number of missed cleavages allowed", UnspecifiedVersion, 0);
        [CollectionProperty("Sequences", "01_Sequences", true)]
        IntProperty minPeptLength = new IntProperty(7, "Minimum peptide length", "Minimum length of a peptide in the search space", UnspecifiedVersion, 0);
        [CollectionProperty("Sequences", "01_Sequences", true)]
        IntProperty maxPeptLength = new IntProperty(52, "Maximum peptide length", "Maximum peptide length in the search space", UnspecifiedVersion, 0);
        [CollectionProperty("Sequences", "01_Sequences", true)]
        StringProperty specialAAforDecoy = new StringProperty("KR", "Special AAs for decoy generation", "The AAs that are swapped with their preceeding AA after reversing a protein sequence");
        
        [CollectionProperty("Labeling", "02_Labels", true)]
        BoolProperty labelsApplied = new BoolProperty(false, "Labeling applied", "Check when labeling is applied.", UnspecifiedVersion, new LabelingApplied());
        
        [CollectionProperty("Applied modifications", "03_Modifications", true)]
        IntProperty maxVarMod = new IntProperty(5, "Maximum variable modifications", "Maximum number of variable modifications allowed per peptide", UnspecifiedVersion, 0, 15);
        [CollectionProperty("Applied modifications", "03_Modifications", true)]
        ObjectProperty modifications = new ObjectProperty(new SelectModifications(), "Select Modifications");

        [CollectionProperty("Search space management", "04_SearchSpaceManagement", true)]
        IntProperty memoryRestrictionSS = new IntProperty(500, "Memory restriction [MB]", "The amount of RAM dedicated to the search space", UnspecifiedVersion, 250);
        [CollectionProperty("Search space management", "04_SearchSpaceManagement", true)]
        BoolProperty fixNumberOfProteins = new BoolProperty(false, "Fix number of proteins", "Fix the number of proteins that is modified for the search space statistics", UnspecifiedVersion, new FixInitialProteinNumber());
        [CollectionProperty("Search space management", "04_SearchSpaceManagement", true)]
        BoolProperty addDecoyProteins = new BoolProperty(true, "Add decoy proteins", "Add decoy proteins to the protein database", UnspecifiedVersion, new AddDecoyProteins());
        [CollectionProperty("Search space management", "04_SearchSpaceManagement", true)]
        BoolProperty specificDuringCalibration = new BoolProperty(true, "Calibration search always specific", "Do the calibration search always in digestion mode specific, no matter the specificity in the main search");

        [CollectionProperty("Search", "05_Search", true)]
        IntProperty nrOfSearches = new IntProperty(5, "Number of searches", "Number of searches to perform", UnspecifiedVersion, 1, 20);
        #endregion Variables

        #region Initialization
        private SearchEngineAnalysisSettings()
        {
        }

        /// <summary>
        /// Starts from a fresh default instance so that instance.defaultDestination() can be asked
        /// for the stored profile path. If load returns null, that default instance stays in place.
        /// </summary>
        protected static void initialize()
        {
            instance = new SearchEngineAnalysisSettings();

            var loadedInstance = (SearchEngineAnalysisSettings)AbstractPropertiesProfile.load(instance.defaultDestination());
            if (loadedInstance == null)
            {
                loadedInstance = instance;
            }
            instance = loadedInstance;
        }
        #endregion Initialization

        #region AbstractPropertiesProfile methods
        /// <summary>
        /// Creates the settings folder on first use, so callers always receive a directory that
        /// exists.
        /// </summary>
        protected override string doGetSchemasDir()
        {
            string dir = SearchEngineEnvironmentUtil.Util.getSettingsPath() ;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        protected override EnvironmentVariables.SoftwareVersionType getSoftwareVersion()
        {
            return SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION ;
        }
       
        public override string getName()
        {
            return "Analysis";
        }

        public override bool allowUserSchemas()
        {
            return true;
        }

        #endregion AbstractPropertiesProfile methods
            
        #region Save/Load
        /// <summary>
        /// Lazily creates the shared instance. EnzymeManager is built from the data directory
        /// first, and a leftover default.prop in the schema folder is deleted. The new instance
        /// keeps its field defaults and is not loaded from disk here.
        /// </summary>
        public static SearchEngineAnalysisSettings getInstance()
        {
            if (instance == null)
            {
                Enzyme.EnzymeManager.buildInstance(SearchEngineEnvironmentUtil.Util.getDataDirPath());

                string oldDefault = getSchemaDir() + "/default.prop";
                if (File.Exists(oldDefault)) {
                    File.Delete(oldDefault);
                }
                instance = new SearchEngineAnalysisSettings();
            }
            return instance;
        }

        /// <summary>
        /// Returns a separate instance with default values that is not stored as the shared one.
        /// </summary>
        public static SearchEngineAnalysisSettings getNewInstance()
        {
            return new SearchEngineAnalysisSettings();
        }

        /// <summary>
        /// Builds the path as schema folder + "\" + name + ".prop" and returns whatever load gives
        /// back for it, cast to this type.
        /// </summary>
        public static SearchEngineAnalysisSettings getInstance(string schemaName)
        {
            string path = getSchemaDir() + @"\" + schemaName + ".prop";
            return (SearchEngineAnalysisSettings)AbstractPropertiesProfile.load(path);
        }

        /// <summary>
        /// After a profile is loaded, the modification selector re-runs updateChoices so its
        /// autofill lists match the current ModificationManager.
        /// </summary>
        public override void OnFinishedLoading()
        {
            base.OnFinishedLoading();
            
            SelectModifications modT = (SelectModifications)modifications.get();
            modT.updateChoices();
        }

        private static string getSchemaDir()
        {
            // The settings folder, as doGetSchemasDir gives it, for the static lookups.
            string dir = SearchEngineEnvironmentUtil.Util.getAppDataMainPath() + "/settings";
            // Creates the folder if it is absent, so the File.Exists check and the path built in
            // getInstance(schemaName) point into an existing directory.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }
        #endregion Save/Load

        #region General Methods

        /// <summary>
        /// Reads the selected names as an object[] and resolves each through EnzymeManager, keeping
        /// the selection order. Every element must be a string or the cast throws.
        /// </summary>
        public List<Enzyme.IEnzyme> getEnzymeList()
        {
            object[] names = (object[])digestRule.get();
            List<Enzyme.IEnzyme> enzymes = new List<Enzyme.IEnzyme>();
            for (int e = 0; e < names.Length; e++)
            {
                enzymes.Add(Enzyme.EnzymeManager.getInstance().getEnzyme((string)names[e]));
            }
            return enzymes;
        }

        public DigestionMode getDigestionMode()
        {
            return (DigestionMode)digestType.get();
        }
        public void setDigestionMode(DigestionMode mode)
        {
            digestType.set(mode);
        }
        public int getMissedCleavages()
        {
            return missedCleavages.get();
        }
        public int getMinLength()
        {
            return minPeptLength.get();
        }

        public void setMaxVarMods(int mods)
        {
            maxVarMod.set(mods);
        }

        public int getMaxLength()
        {
            return maxPeptLength.get();
        }
        public char[] getSpecialAAsForDecoy()
        {
            return specialAAforDecoy.get().ToCharArray();
        }
        public bool getToggleMethionine()
        {
            return toggleNtermM.get();
        }
        /// <summary>
        /// Parses the fixed modification string into unique names and looks each up in
        /// ModificationManager. For the default "$Carbamidomethyl (C)$" this yields one object.
        /// </summary>
        public ModificationObject[] getFixedModifications()
        {
            List<string> fixedModNames = SelectModifications.getSelectedChoices(((SelectModifications)modifications.get()).fixedMod.get());
            List<ModificationObject> fixedModsAsObj = new List<ModificationObject>();
            for (int fixedModIndex = 0; fixedModIndex < fixedModNames.Count; fixedModIndex++)
            {
                fixedModsAsObj.Add(ModificationManager.getInstance().getModification(fixedModNames[fixedModIndex]));
            }
            return fixedModsAsObj.ToArray();
        }
        /// <summary>
        /// Same parsing as getFixedModifications, applied to the variable modification string. The
        /// default "$Acetyl (Protein N-term)$Oxidation (M)$" yields two objects.
        /// </summary>
        public ModificationObject[] getVariableModifications()
        {
            List<string> varModNames = SelectModifications.getSelectedChoices(((SelectModifications)modifications.get()).varMod.get());
            List<ModificationObject> varModsAsObj = new List<ModificationObject>();
            for (int varModIndex = 0; varModIndex < varModNames.Count; varModIndex++)
            {
                varModsAsObj.Add(ModificationManager.getInstance().getModification(varModNames[varModIndex]));
            }
            return varModsAsObj.ToArray();
        }

        /// <summary>
        /// Returns one array of label modifications per checked channel, skipping unchecked
        /// channels. If channels 1 and 3 are checked, the result has two entries, so an entry's
        /// index is not its channel number. With labeling on but no channel checked, the result is
        /// an empty outer array.
        /// </summary>
        public ModificationObject[][] getLabels()
        {
            if (labelsApplied.get())
            {
                LabelingApplied labelOb = (LabelingApplied)labelsApplied.GetTrueObject();

                List<ModificationObject[]> channelLabels = new List<ModificationObject[]>();
                foreach (BoolProperty channel in labelOb.getChannels())
                {
                    if (channel.get())
                    {
                        List<ModificationObject> thisChannelLabels = new List<ModificationObject>();
                        LabelsInChannel labelsInThisChannel = (LabelsInChannel)channel.GetTrueObject();
                        List<string> currLabelNames = LabelsInChannel.getSelectedChoices(labelsInThisChannel.labels.get());
                        for (int labelIndex = 0; labelIndex < currLabelNames.Count; labelIndex++)
                        {
                            thisChannelLabels.Add(ModificationManager.getInstance().getModification(currLabelNames[labelIndex]));
                        }
                        channelLabels.Add(thisChannelLabels.ToArray());
                    }
                }
                return channelLabels.ToArray();
            }
            else
            {
                //no labels
                return new ModificationObject[][] { new ModificationObject[] { } };
            }
        }

        /// <summary>
        /// Counts the channels that getLabels would return: the checked channels when labeling is
        /// on (possibly 0), otherwise 1.
        /// </summary>
        public int nrOfChannels()
        {
            int nrOfChannels = 0;
            if (labelsApplied.get())
            {
                LabelingApplied labelOb = (LabelingApplied)labelsApplied.GetTrueObject();

                foreach (BoolProperty channel in labelOb.getChannels())
                {
                    if (channel.get())
                    {
                        nrOfChannels++;
                    }
                }
            }
            else
            {
                //at least one channel if we have no labels
                nrOfChannels = 1;
            }
            return nrOfChannels;
        }

        public byte getMaxVar()
        {
            return (byte)maxVarMod.get();
        }
        public int getMemoryRestrictionSS()
        {
            return memoryRestrictionSS.get();
        }

        public bool getFixInitialN()
        {
            return fixNumberOfProteins.get();
        }

        /// <summary>
        /// Returns -1 as the "not fixed" value. Otherwise it returns the number stored in the
        /// nested FixInitialProteinNumber.
        /// </summary>
        public int getInitialN()
        {
            if (getFixInitialN())
            {
                FixInitialProteinNumber n = (FixInitialProteinNumber)fixNumberOfProteins.GetTrueObject();
                return n.InitialProteinNumber.get();
            }
            return -1;
        }

        /// <summary>
        /// Should we add decoy proteins and if so how many
        /// </summary>
        /// <returns>number of decoys to be added per target protein, 0 if no decoy should be created</returns>
        public int getAddDecoy()
        {
            if (!addDecoyProteins.get())
            {
                return 0;
            }
            AddDecoyProteins n = (AddDecoyProteins)addDecoyProteins.GetTrueObject();
            return n.numberOfDecoys.get();
        }

        /// <summary>
        /// Returns true when the calibration search should use the specific digestion mode
        /// regardless of the main search setting.
        /// </summary>
        public bool getSpecificityCalSearc()
        {
            return specificDuringCalibration.get();
        }

        public int getNumberOfSearches()
        {
            return nrOfSearches.get();
        }
        #endregion General Getter
    }

    #region Helper Objects
    /// <summary>
    /// Option object attached to labelsApplied. It offers three fixed channels, and each channel
    /// carries its own LabelsInChannel list.
    /// </summary>
    public class LabelingApplied
    {
        public BoolProperty channel1 = new BoolProperty(false, "Channel 1", "Indicate the labels applied in the first channel.", SearchEngineAnalysisSettings.UnspecifiedVersion, new LabelsInChannel());
        public BoolProperty channel2 = new BoolProperty(false, "Channel 2", "Indicate the labels applied in the second channel.", SearchEngineAnalysisSettings.UnspecifiedVersion, new LabelsInChannel());
        public BoolProperty channel3 = new BoolProperty(false, "Channel 3", "Indicate the labels applied in the third channel.", SearchEngineAnalysisSettings.UnspecifiedVersion, new LabelsInChannel());

        /// <summary>
        /// To get all boolProperties that indicate whether labels are applied to a channel
        /// </summary>
        public BoolProperty[] getChannels()
        {
            // The fixed order channel1, channel2, channel3 sets the order of the arrays returned
            // by getLabels.
            return new BoolProperty[] { channel1, channel2, channel3 };
        }

    }

    /// <summary>
    /// Per-channel label selection. Its autofill choices are the modification names known to
    /// ModificationManager.
    /// </summary>
    public class LabelsInChannel
    {
        public StringAutoFillProperty labels = new StringAutoFillProperty(string.Empty, "Labels in this channel:", "", "Specify Labels...");
        public LabelsInChannel()
        {
            updateChoices();
        }
        /// <summary>
        /// Splits on the delimiter, drops empty pieces and removes duplicates through a HashSet.
        /// "$A$B$A$" gives the names A and B. A null string throws on Split.
        /// </summary>
        public static List<string> getSelectedChoices(string choiceString, char delimiter = '$')
        {
            string s = choiceString as string;
            var list = s.Split(delimiter).ToList();
            var toRet = new HashSet<string>();
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i]))
                {
                    toRet.Add(list[i]);
                }
            }

            return toRet.ToList();
        }

        /// <summary>
        /// If ModificationManager already exists, fills the choices right away. Otherwise the
        /// handler is attached to InstanceCreated and fills them when the manager is created.
        /// </summary>
        public void updateChoices()
        {
            if (ModificationManager.HasInstanceBeenCreatedYet)
            {
                ModificationManager_InstanceCreated(ModificationManager.getInstance(), ModificationManager.getInstance());
            }
            else
            {
                ModificationManager.InstanceCreated += new EventHandler<ModificationManager>(ModificationManager_InstanceCreated);
            }
        }

        /// <summary>
        /// Fills the choices from the manager, then subscribes to DBChanged so later database
        /// changes replace them.
        /// </summary>
        private void ModificationManager_InstanceCreated(object sender, ModificationManager e)
        {
            labels.setPossibleChoices(e.getAllModificationNames());

            e.DBChanged += new EventHandler<string[]>(E_DBChanged);
        }

        /// <summary>
        /// Replaces the possible choices with the name array carried by the event.
        /// </summary>
        private void E_DBChanged(object sender, string[] e)
        {
            labels.setPossibleChoices(e);
        }
    }

    /// <summary>
    /// Holds the fixed and variable modification selections as delimiter-separated strings. Both
    /// lists offer the same choices, taken from ModificationManager.
    /// </summary>
    public class SelectModifications
    {
        public StringAutoFillProperty fixedMod = new StringAutoFillProperty("$Carbamidomethyl (C)$", "Fixed Modifications:", "", "Specify Fixed Modifications...");
        public StringAutoFillProperty varMod = new StringAutoFillProperty("$Acetyl (Protein N-term)$Oxidation (M)$", "Variable Modifications: ", "", "Specify Variable Modifications...");
        public SelectModifications()
        {
            updateChoices();
        }

        /// <summary>
        /// Same parsing as LabelsInChannel.getSelectedChoices: split on '$', skip empty pieces,
        /// drop duplicates.
        /// </summary>
        public static List<string> getSelectedChoices(string choiceString, char delimiter = '$')
        {
            string s = choiceString as string;
            var list = s.Split(delimiter).ToList();
            var toRet = new HashSet<string>();
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i]))
                {
                    toRet.Add(list[i]);
                }
            }

            return toRet.ToList();
        }

        /// <summary>
        /// Fills both choice lists now if ModificationManager exists; otherwise it waits for
        /// InstanceCreated.
        /// </summary>
        public void updateChoices()
        {
            if (ModificationManager.HasInstanceBeenCreatedYet)
            {
                ModificationManager_InstanceCreated(ModificationManager.getInstance(), ModificationManager.getInstance()); 
            }
            else
            {
                ModificationManager.InstanceCreated += new EventHandler<ModificationManager>(ModificationManager_InstanceCreated);
            }
        }
        /// <summary>
        /// Sets both lists from the manager's modification names, then subscribes to DBChanged so
        /// both follow later changes.
        /// </summary>
        private void ModificationManager_InstanceCreated(object sender, ModificationManager e)
        {
            fixedMod.setPossibleChoices(e.getAllModificationNames());
            varMod.setPossibleChoices(e.getAllModificationNames());

            e.DBChanged += new EventHandler<string[]>(E_DBChanged);
        }

        /// <summary>
        /// Applies the event's new name array to both the fixed and the variable list.
        /// </summary>
        private void E_DBChanged(object sender, string[] e)
        {
            fixedMod.setPossibleChoices(e);
            varMod.setPossibleChoices(e);
        }
    }
    #endregion Helper Objects
}
