/*
 * Holds the program-wide settings as a lazily created singleton profile, read from a global.prop
 * file in the settings folder, and exposes typed getters over its property fields. getInstance
 * runs initialize, which builds a default instance and swaps in the loaded profile when load
 * returns one. init, an override hook of the base profile, builds the CPU core selection once the
 * processor count is known. After loading, OnFinishedLoading wires the three directory properties
 * to handlers that check each path and push it into the environment utilities, falling back to the
 * environment's current path when the folder is missing. Protein FDR settings sit in a nested
 * sub-object that is read back through GetTrueObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;

using PropertiesManagerNS;

using MessageLoggerNS;
using SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses;
using SearchEngineEnvironmentUtil;
using GenesisEnvironmentUtil;

namespace SearchEngineProcessLayer.Settings
{
    /// <summary>
    /// validly two things have to be set
    /// directory must exist, if not revert to what was before.
    ///     
    /// 
    /// </summary>
    public class SearchEngineGlobalSettings : AbstractPropertiesProfile
    {
      /// <summary>
      /// Shared by getInstance and initialize; it stays null until the first getInstance call, and
      /// initialize may replace it with the profile read from disk.
      /// </summary>
      private static SearchEngineGlobalSettings instance ;
      
      //
      // Core selection
      //
      [CollectionProperty("General", "00_General")]
      private StringMultiSelectProperty cpuCoresSelected;      


      //
      // Environment and software performance properties
      //
      [CollectionProperty("General", "00_General")]
      public BoolProperty showUpdateMessage = new BoolProperty(true,
      "Check for Updates on Startup",
      "Automatically check for new updates on startup of the software.");

            
      
     



      /// <summary>
      /// The default comes from the environment's temp directory; tmpDir_ValueChanged keeps this
      /// value and the environment utilities in step.
      /// </summary>
      [CollectionProperty("Directories", "01_Directories")]
      private readonly DirectoryProperty tmpDir = new DirectoryProperty(SearchEngineEnvironmentUtil.Util.getTempDir(), "Temporary Directory", "TELVOTRO Search Engine requires a certain amount of hard drive space for caching temporary data.\nPlease select a folder on a drive that has sufficient capacity and make sure you have write permission at this location.");

      [CollectionProperty("Directories", "01_Directories")]
      private readonly DirectoryProperty outputDir = new DirectoryProperty(SearchEngineEnvironmentUtil.Util.getOutputDir(), "SE Results Output Directory", "TELVOTRO Search Engine requires a folder for writing the output.\nPlease select a folder on a drive that has sufficient capacity and make sure you have write permission at this location.");

      /// <summary>
      /// Starts from the same default as outputDir, the environment's output directory, but its
      /// handler later checks it against the separate kit output directory setting.
      /// </summary>
      [CollectionProperty("Directories", "01_Directories")]
      private readonly DirectoryProperty kitOutputDir = new DirectoryProperty(SearchEngineEnvironmentUtil.Util.getOutputDir(), "Spectral library Output Directory", "TELVOTRO Search Engine requires a folder for writing the output.\nPlease select a folder on a drive that has sufficient capacity and make sure you have write permission at this location.");

      /// <summary>
      /// Private so that other code obtains the settings through getInstance.
      /// </summary>
      private SearchEngineGlobalSettings()
      {
      }
      /// <summary>
      /// Get the default properties file instance.
      /// </summary>
      public static SearchEngineGlobalSettings getInstance()
      {
         if (instance == null)
         {
            initialize();
         }
         return instance;
      }
      #region AbstractPropertiesProfile Overrides
      // delay instantiation until CPU cores can be acquired from Environment
      protected override void init()
      {

         // If the processor count is zero, the list is empty, and the property below is then
         // limited to the program's own edition.
         string[] defCores = getCoresSelectionDefault();
         // defCores is passed twice, so the initial value and the second list argument are the
         // same set of core names; for example, four processors give "CPU 0" to "CPU 3".
         cpuCoresSelected = new StringMultiSelectProperty(defCores, "CPU Affinity", "Select the cores you want the program to run on.", defCores, defCores.Length > 0 ? SoftwareVersionType.ALL : SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION);
         cpuCoresSelected.ValueChanging -= cpuCoresSelected_ValueChanging;
         cpuCoresSelected.ValueChanged -= cpuCoresSelected_ValueChanged;
         cpuCoresSelected.ValueChanging += cpuCoresSelected_ValueChanging;
         cpuCoresSelected.ValueChanged += cpuCoresSelected_ValueChanged;
         
      }

      private void cpuCoresSelected_ValueChanging(object sender, ValueChangingEventArgs e)
      {
        // The proposed selection arrives as an object array; an empty array means the user
        // deselected every core.
        Object[] val = (e.newValue as Object[]);
        
        if (val.Length == 0)
        {
          // Setting Cancel rejects the empty selection, and the GUI warning below explains why.
          e.Cancel = true;
          MessageLogger.getInstance().logLine("At least one CPU core must remain selected!", ErrorLevel.WARNING, MessageType.GUI);
        }
      }

      private void cpuCoresSelected_ValueChanged(object sender, ValueChangedEventArgs e)
      {
        // Every accepted change re-applies the process CPU affinity from the ulong value built by
        // getSelectedCoresAssignment.
        EnvironmentVariables.Util.setCPUAffinity(this.getSelectedCoresAssignment());
      }
      

      private string[] getCoresSelectionDefault()
      {
        List<string> cores = new List<string>();
        // Produces one entry per processor reported by the environment, numbered from zero; zero
        // processors yield an empty array.
        for (int i = 0; i < EnvironmentVariables.Util.getNumberOfProcessors(); i++)
        {
          cores.Add("CPU " + i);
        }
        return cores.ToArray();
      }

      protected static void initialize()
      {
         instance = new SearchEngineGlobalSettings();

         // The fresh instance is needed here only to compute the file path; when load returns
         // null, the freshly built defaults are kept.
         AbstractPropertiesProfile global = load((instance.defaultDestination()));
        if (global != null)
        {
          instance = (SearchEngineGlobalSettings) global;
        }
      }

      protected override string doGetSchemasDir()
      {
         string schemasDir = SearchEngineEnvironmentUtil.Util.getSettingsPath();
         // Creating the folder here means defaultDestination and anything written under it point
         // into an existing directory on first run.
         if (!System.IO.Directory.Exists(schemasDir))
         {
            System.IO.Directory.CreateDirectory(schemasDir);
         }
         return schemasDir;
      }

      protected override EnvironmentVariables.SoftwareVersionType getSoftwareVersion()
      {
          return SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION;
      }

      public override string getName()
      {
         return "Global";
      }

      public override string defaultDestination()
      {
         // Yields "<settings path>/global.prop"; calling it also creates the settings folder if it
         // is missing.
         return doGetSchemasDir()  + "/global.prop";
      }
      public override bool allowUserSchemas()
      {
         return false;
      }
      #endregion

      /// <summary>
      /// Return the RAM space that has been allocated for storing scans
      /// </summary>
      /// <returns></returns>
      public int getMemoryRestrictionRW()
      {
        // The value comes from memoryRestrictionRW, declared near the end of the class with a
        // default of 500.
        return memoryRestrictionRW.get();
      }

      public ulong getSelectedCoresAssignment()
      {
        ulong cores = 0;

        // Each selected name such as "CPU 5" has its prefix stripped and parses to 5, which is
        // passed to setBSP1Flag together with the running cores value; int.Parse throws if an
        // entry doesn't follow the "CPU n" form.
        foreach (object core in cpuCoresSelected.Selected)
        {
          int id = int.Parse(core.ToString().Replace("CPU ", ""));
          EnvironmentVariables.Util.setBSP1Flag(true, id, ref cores);
        }
        return cores;
      }

      public string getOutputDir()
      {
        return outputDir.get();
      }
      private void outputDir_ValueChanged(object sender, ValueChangedEventArgs e)
      {
        // Cancelled changes are ignored; otherwise an existing folder becomes the environment's
        // output directory, and a missing one resets the property to the environment's current
        // value.
        if (!e.Cancelled)
        {
          if (System.IO.Directory.Exists(e.value.ToString()))
          {
            SearchEngineEnvironmentUtil.Util.setOutputDir(e.value.ToString());
          }
          else
          {
            // The reset restores the last folder the environment holds, so the property never
            // keeps a path that doesn't exist.
            outputDir.set(SearchEngineEnvironmentUtil.Util.getOutputDir());
          }
        }
      }

      public string getTmpDir()
      {
        return tmpDir.get();
      }

      /// <summary>
      /// The folder is checked only by tmpDir_ValueChanged, which OnFinishedLoading attaches.
      /// </summary>
      public void setTmpDir(string dir)
      {
        tmpDir.set(dir);
      }

      private void tmpDir_ValueChanged(object sender, ValueChangedEventArgs e)
      {
        if (!e.Cancelled)
        {
          // Unlike the output folders, a missing temp folder is created first; creation errors are
          // swallowed and left to the existence check below.
          if (!System.IO.Directory.Exists(e.value.ToString()))
          {
            try
            {
              System.IO.Directory.CreateDirectory(e.value.ToString());
            }
            catch { }
          }

          if (System.IO.Directory.Exists(e.value.ToString()))
          {
            SearchEngineEnvironmentUtil.Util.setTempDir(e.value.ToString());
            // Both environment utilities receive the same temp folder.
            GenesisEnvironmentUtil.Util.setTempDir(e.value.ToString());
          }
          else
          {
            // If the folder still doesn't exist, the property falls back to the environment's
            // current temp folder.
            tmpDir.set(SearchEngineEnvironmentUtil.Util.getTempDir());
          }
        }
      }

      public string getKitOutputDir()
      {
        return kitOutputDir.get();
      }
      private void kitOutputDir_ValueChanged(object sender, ValueChangedEventArgs e)
      {
        if (!e.Cancelled)
        {
          if (System.IO.Directory.Exists(e.value.ToString()))
          {
            SearchEngineEnvironmentUtil.Util.setKitOutputDir(e.value.ToString());
          }
          else
          {
            // The fallback reads getKitOutputDir, not the general output directory used for the
            // field's initial default.
            kitOutputDir.set(SearchEngineEnvironmentUtil.Util.getKitOutputDir());
          }
        }
      }

      public bool getGroupOfGroups()
      {
        return this.groupOfGroups.get();
      }


      public override void OnFinishedLoading()
      {
        base.OnFinishedLoading();

        if (tmpDir != null)
        {
          // Handlers are attached only after loading, so values read from the file don't trigger
          // them one by one; the calls below then run each handler once on the loaded value.
          tmpDir.ValueChanged += tmpDir_ValueChanged;
          kitOutputDir.ValueChanged += kitOutputDir_ValueChanged;
          outputDir.ValueChanged += outputDir_ValueChanged;

          // Replaying with Cancelled set to false checks the loaded folders and pushes them into
          // the environment; the temp folder goes first, and a missing output or kit folder is
          // reset to the environment's current one.
          tmpDir_ValueChanged(this, new ValueChangedEventArgs(tmpDir, tmpDir.get(), false));
          kitOutputDir_ValueChanged(this, new ValueChangedEventArgs(kitOutputDir, kitOutputDir.get(), false));
          outputDir_ValueChanged(this, new ValueChangedEventArgs(outputDir, outputDir.get(), false));
        }
      }

     

    // Database search settings that are specific for Search Engine

      public double getPSMFDR()
      {
        return psmFdrCutOff.get();
      }

      public bool performProteinFDR()
      {
        return proteinFDR.get();
      }

      public double getProteinFDRcutoff()
      {
        // Returns NaN when protein FDR is off, so callers must check performProteinFDR or test for
        // NaN before comparing against the cutoff.
        if (performProteinFDR())
        {
          // Unqualified ProteinFDRType resolves to the settings class at the end of this file,
          // which is the sub-object attached to proteinFDR, not the enum of the same name.
          var fdrsettings = (ProteinFDRType) proteinFDR.GetTrueObject();
          return fdrsettings.proteinFDRCutOff.get();
        }
        else
        {
          return double.NaN;
        }        
      }

      public SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses.ProteinFDRType getProteinFDRVersion()
      {
        if (performProteinFDR())
        {
          var fdrsettings = (ProteinFDRType) proteinFDR.GetTrueObject();
          // The enum is fully qualified because the unqualified name means the settings class; the
          // stored enum value is cast back from the property.
          return (SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses.ProteinFDRType) fdrsettings.proteinfdrtypes.get();
        }
        else
        {
          // V1 is returned when protein FDR is disabled, matching the nested setting's default.
          return SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses.ProteinFDRType.V1;
        }
      }

      /// <summary>
      /// The default cutoff of 0.01 means a 1% false discovery rate among accepted PSMs.
      /// </summary>
      [CollectionProperty("FDR and grouping", "04_Protein inference")]
      private DoubleProperty psmFdrCutOff = new DoubleProperty(0.01, "PSM FDR cut off", "", SoftwareVersionType.ALL, 0.01, 1d);
      [CollectionProperty("FDR and grouping", "04_Protein inference")]
      private BoolProperty groupOfGroups = new BoolProperty(false, "Multi protein group assignment",
        "Split peptides with multiple group assignments");
      /// <summary>
      /// The ProteinFDRType instance passed last holds the nested version and cutoff that
      /// getProteinFDRcutoff and getProteinFDRVersion read when this flag is true.
      /// </summary>
      [CollectionProperty("FDR and grouping", "04_Protein inference")]
      private BoolProperty proteinFDR = new BoolProperty(true, "Perform Protein FDR",
        "Do FDR on the protein groups", SoftwareVersionType.ALL, new ProteinFDRType());


      // < end> Database search settings that are specific for Search Engine


      // Search Engine software memory management properties

      [CollectionProperty("Scan management", "03_ScanManagement")]
      private IntProperty memoryRestrictionRW = new IntProperty(500,"Memory restriction [MB]","The amount of RAM dedicated for storing scans", SoftwareVersionType.ALL, 250);

      // end Search Engine software memory management properties


    }

  public class FixInitialProteinNumber
  {
    public IntProperty InitialProteinNumber = new IntProperty(100, "Number of proteins",
        "", SoftwareVersionType.ALL, 0, 1000);

    public FixInitialProteinNumber()
    {
    }
  }

  public class AddDecoyProteins
  {
    /// <summary>
    /// Per its description, -1 requests one decoy for every original protein; -1 is also the
    /// default.
    /// </summary>
    public IntProperty numberOfDecoys = new IntProperty(-1, "Number of decoy proteins",
        "Number of decoy proteins to be added to the protein database. When all original proteins should have a decoy, choose -1.", SoftwareVersionType.ALL, -1);

    public AddDecoyProteins()
    { }
  }

  public class ProteinFDRType
  {
    /// <summary>
    /// The default version V1 matches what getProteinFDRVersion returns when protein FDR is off.
    /// </summary>
    public EnumProperty proteinfdrtypes = new EnumProperty(SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses.ProteinFDRType.V1, "Version", "");
    /// <summary>
    /// The default protein cutoff of 0.01 equals the PSM default.
    /// </summary>
    public DoubleProperty proteinFDRCutOff = new DoubleProperty(0.01, "Protein FDR cut off", "", SoftwareVersionType.ALL, 0d, 10d);
  }
}
