/*
 * Exports an experiment to flat-file reports or kit files, one export per entry of a schema list
 * that is paired by index with a list of export parameters. execute picks one of two paths. The
 * settings-driven path loads each full saved schema, overwrites its filters with the library
 * precursor and fragment settings of the experiment's analysis profile, and hands those schemas to
 * kit exports. The simple path passes the given schemas to the controller unchanged. Both paths
 * build a new controller per entry and hook two handlers that load each run's cache before it is
 * processed and clear its storage afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using ReportableInterface.Export;
using ReportManager.Schema;
using ProteomicsTools.Data;
using ProcessLayer.AnalysisProperties;
using ReportableInterface;
using EnvironmentVariables;
using GenesisEnvironmentUtil;
using ReportManager.ReportAttributes;
using ProcessLayer.AdvancedFilters;

using ReportManager.GUIElements.Export;
using ReportManager.GUIElements.ReportView;


using ProteomicsTools.SpeclibCaching;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class ReportExportProcess : AbstractExperimentProcess
    {
        /// <summary>
        /// Keys into a schema's Filters dictionary. Each block in getModifiedFullReportSchemas
        /// looks up or creates the filter under one of these keys, so a key that differs from the
        /// one in the saved schema adds a second, separate filter instead of updating the existing
        /// one.
        /// </summary>
        static string MISSEDCLEAVAGEFILTERKEY = "missedCleavageFilter";
        static string BESTNFILTERKEY = "BestNFragments";
        static string PEPTIDECHARGEFILTERKEY = "PrecursorChargeFilter";
        static string PROTEOTYPICITYFILTERKEY = "ProteotypicityFilter";
        static string FASTAMATCHEDFILTERKEY = "MatchedToFastaFilter";
        static string PROTEINABUNDNANCERANKFILTERKEY = "AbundanceRankFilter";
        static string MZFILTERKEY = "FragmentIonMzFilter";
        static string FRAGMENTNUMBERFILTERKEY = "IonNumberFilter";
        static string FRAGMENTEVIDENCECOUNTFILTERKEY = "FragmentEvidenceFilter";
        /// <summary>
        /// Parallel to schemaList: entry i configures the export of schema i, so this list needs at
        /// least as many entries as schemaList.
        /// </summary>
        List<IFlatFileExportParameters> exportParams;
        List<SimpleReportSchema> schemaList;
        /// <summary>
        /// When true, execute takes the path that rewrites the saved schema filters from the
        /// analysis profile settings before exporting.
        /// </summary>
        bool modifySchemaBySettings;

        public ReportExportProcess(List<IFlatFileExportParameters> exportParams, List<SimpleReportSchema> schemaList,bool modifySchemaBySettings)
        {
            this.exportParams = exportParams;
            this.schemaList = schemaList;
            this.modifySchemaBySettings = modifySchemaBySettings;
        }

        /// <summary>
        /// Builds one full schema per entry of schemaList, in the same order, so the result stays
        /// index-aligned with schemaList and exportParams. The settings come from the analysis
        /// profile of the parent of the experiment's first run, which requires at least one run.
        /// Every schema receives the same settings.
        /// </summary>
        private List<ReportSchema> getModifiedFullReportSchemas(Genesis.TransferObjects.Experiment e)
        {
            List<ReportSchema> savedSchemas = new List<ReportSchema>();
            ReportSchema s;

            foreach (SimpleReportSchema schema in schemaList)
            {
                // Loads the full saved schema named by the simple schema's destination.
                s = ReportSchemaHandler.getSchema(schema.Destination, false);
                savedSchemas.Add(s);
            }

            AnalysisPropertiesProfileExternal profile = (AnalysisPropertiesProfileExternal)e[0].getParent().AnalysisProfile;
            LibraryPrecursorSettings precursorSettings = (LibraryPrecursorSettings)profile.getLibraryPrecursorSettings();
            LibraryFragmentIonFilter fragmentSettings = (LibraryFragmentIonFilter)profile.getLibraryFragmentSettings();

            foreach (ReportSchema savedSchema in savedSchemas)
            {
                ReportableInterface.UserSelectedFilter filter;

                // Each filter follows one pattern: reuse the schema's filter under the key or add
                // a new inactive one, then overwrite Active and Parameters from the profile, so
                // the profile wins over whatever the saved schema held. Example: a missed-cleavage
                // setting that is enabled with value 2 leaves the filter Active with Parameters
                // {2}.
                if (!savedSchema.Filters.TryGetValue(MISSEDCLEAVAGEFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(MISSEDCLEAVAGEFILTERKEY, filter);
                }
                filter.Active = precursorSettings.missedCleavageFilter.get();
                filter.Parameters = new List<object>() { (precursorSettings.missedCleavageFilter.GetTrueObject() as TrueIntPropertyObject).intProperty.get() };

                if (!savedSchema.Filters.TryGetValue(PEPTIDECHARGEFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(PEPTIDECHARGEFILTERKEY, filter);
                }
                filter.Active = precursorSettings.peptideChargeFilter.get();
                filter.Parameters = new List<object>() { (precursorSettings.peptideChargeFilter.GetTrueObject() as TrueIntPropertyObject).intProperty.get() };

                if (!savedSchema.Filters.TryGetValue(PROTEOTYPICITYFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(PROTEOTYPICITYFILTERKEY, filter);
                }
                // Only Active is taken from the profile here; any Parameters already in the saved
                // schema stay as they were.
                filter.Active = precursorSettings.proteotypicityFilter.get();


                // The modification filter supplies its own key. Parameters and FilterType change
                // only when the profile holds a filter object, and the filter is set active in
                // every case.
                object f = precursorSettings.modificationFilter.get();
                string filterKey = string.Empty;
                List<string> selectedChoices = null;
                if (f != null)
                {
                    filterKey = (f as IStringAutoFillTextFilters).getFilterKey();
                    selectedChoices = (f as IStringAutoFillTextFilters).getSelectedChoices();
                }

                if (!savedSchema.Filters.TryGetValue(filterKey, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(filterKey, filter);
                }
                if (selectedChoices != null)
                {
                    // The choices go in as a single array element, so Parameters has one entry
                    // whose value is the whole selection.
                    filter.Parameters = new List<object>() { selectedChoices.ToArray() };
                    filter.FilterType = ReportableInterface.FilterType.SelectionBasedFilter;
                }
                filter.Active = true;


                if (!savedSchema.Filters.TryGetValue("ionTypeFilter", out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add("ionTypeFilter", filter);
                }
                filter.Active = fragmentSettings.ionTypeFilter.get();
                // Selection filters store the chosen values as one array and are marked
                // SelectionBasedFilter whatever type the saved filter had.
                filter.Parameters = new List<object>() { (fragmentSettings.ionTypeFilter.GetTrueObject() as IStringAutoFillTextFilters)
                    .getSelectedChoices().ToArray() };
                filter.FilterType = ReportableInterface.FilterType.SelectionBasedFilter;

                if (!savedSchema.Filters.TryGetValue("AminoAcidFilter", out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add("AminoAcidFilter", filter);
                }
                filter.Active = precursorSettings.aminoAcidFilter.get();
                filter.Parameters = new List<object>() { (precursorSettings.aminoAcidFilter.GetTrueObject() as IStringAutoFillTextFilters)
                    .getSelectedChoices().ToArray() };
                filter.FilterType = ReportableInterface.FilterType.SelectionBasedFilter;

                if (!savedSchema.Filters.TryGetValue(FASTAMATCHEDFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(FASTAMATCHEDFILTERKEY, filter);
                }
                // As with proteotypicity, only the on/off state is copied.
                filter.Active = precursorSettings.fastaMatchedFilter.get();

                if (!savedSchema.Filters.TryGetValue(PROTEINABUNDNANCERANKFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(PROTEINABUNDNANCERANKFILTERKEY, filter);
                }
                filter.Active = precursorSettings.proteinAbundanceFilter.get();
                filter.Parameters = new List<object>() { (precursorSettings.proteinAbundanceFilter.GetTrueObject() as TrueIntPropertyObject).intProperty.get() };

                if (!savedSchema.Filters.TryGetValue(BESTNFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(BESTNFILTERKEY, filter);
                }
                // Range filters store two parameters, minimum then maximum; a range of 3 to 6
                // becomes Parameters {3, 6}.
                filter.Active = precursorSettings.bestNFilter.get();

                filter.Parameters = new List<object>() { (precursorSettings.bestNFilter.GetTrueObject() as TrueIntRangePropertyObject).minProperty.get(),
                                                            (precursorSettings.bestNFilter.GetTrueObject() as TrueIntRangePropertyObject).maxProperty.get()};


                if (!savedSchema.Filters.TryGetValue("ChannelFilter", out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add("ChannelFilter", filter);
                }
                filter.Active = precursorSettings.channelFilter.get();
                filter.Parameters = new List<object>() { (precursorSettings.channelFilter.GetTrueObject() as TrueIntRangePropertyObject).minProperty.get(),
                                                            (precursorSettings.channelFilter.GetTrueObject() as TrueIntRangePropertyObject).maxProperty.get()};




                if (!savedSchema.Filters.TryGetValue(MZFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(MZFILTERKEY, filter);
                }
                filter.Active = fragmentSettings.mzFilter.get();
                filter.Parameters = new List<object>() { (fragmentSettings.mzFilter.GetTrueObject() as TrueDoubleRangePropertyObject).minProperty.get(),
                                                            (fragmentSettings.mzFilter.GetTrueObject() as TrueDoubleRangePropertyObject).maxProperty.get()};

                if (!savedSchema.Filters.TryGetValue(FRAGMENTNUMBERFILTERKEY, out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add(FRAGMENTNUMBERFILTERKEY, filter);
                }
                filter.Active = fragmentSettings.numberFilter.get();
                filter.Parameters = new List<object>() { (fragmentSettings.numberFilter.GetTrueObject() as TrueIntPropertyObject).intProperty.get() };


                if (!savedSchema.Filters.TryGetValue("MinimumRelativeIntensityFilter", out filter))
                {
                    filter = new ReportableInterface.UserSelectedFilter(false);
                    savedSchema.Filters.Add("MinimumRelativeIntensityFilter", filter);
                }
                filter.Active = fragmentSettings.relativeFragmentIntensityFilter.get();
                // The intensity threshold is held as an integer setting but stored as a double, so
                // a setting of 5 becomes Parameters {5.0}.
                filter.Parameters = new List<object>() {(double)( (fragmentSettings.relativeFragmentIntensityFilter.GetTrueObject() as TrueIntPropertyObject).intProperty.get()) };






            }

            return savedSchemas;



        }

        /// <summary>
        /// Exports each modified schema with its matching export parameters. Kit-format entries use
        /// the modified schema at index i. Other entries export the simple schema at the same index
        /// as a report over runs.
        /// </summary>
        private void exportUsingModifiedFullSchemas(Genesis.TransferObjects.Experiment e)
        {
            List<ReportSchema> savedSchemas = getModifiedFullReportSchemas(e);
            if (savedSchemas != null)
            {
                for (int i = 0; i < savedSchemas.Count; i++)
                {
                    // A fresh controller per entry, each with its own report process pipeline.
                    BatchExportController ec = new BatchExportController(e, GenesisEnvironmentUtil.Util.getReportSchemaDirPath(), exportParams[i], GenesisEnvironmentUtil.Util.SOFTWAREVERSION, new ProcessLayer.AdvancedFilters.ReportProcessPipeline());
                    // Removing each handler before adding it keeps exactly one subscription per
                    // event on the controller.
                    ec.EntryProcessed -= new EntryProcessHandler(Exporter_EntryProcessed);
                    ec.EntryProcessed += new EntryProcessHandler(Exporter_EntryProcessed);
                    ec.EntryProcessing -= new EntryProcessHandler(Exporter_EntryProcessing);
                    ec.EntryProcessing += new EntryProcessHandler(Exporter_EntryProcessing);
                    // Kit exports first point the parameters at the temporary spectral library
                    // path. They then take the library version from the analysis profile, which a
                    // merged experiment replaces with its own kit export version.
                    if (exportParams[i].isKitFormat())
                    {
                        exportParams[i].TemporaryKitFileDestination = GenesisEnvironmentUtil.Util.getTempSpectralLibraryPath();
                        SoftwareVersionType version = ((AnalysisPropertiesProfile)e.AnalysisProfile).getLibraryVersionType();
                        if (e.MergedExperiment)
                        {
                            version = e.MergedKitExportVersion;
                        }
                        ec.exportKit(new KitAttribute(e.getExperimentName(), MethodType.SRM.ToString(), AssayTypes.Targeted.ToString(), true, version), savedSchemas[i]);
                    }
                    else
                    {
                        ec.exportReport(schemaList[i], typeof(Genesis.TransferObjects.LcRun), false);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a run's cache when the controller starts on it. Exporter_EntryProcessed clears the
        /// run's storage once it is done, so run data is loaded only around its own export. Objects
        /// other than runs are ignored.
        /// </summary>
        private void Exporter_EntryProcessing(object sender, EntryProcessEventArgs e)
        {
            if (e.ProcessedObject is Genesis.TransferObjects.LcRun)
            {
                Genesis.TransferObjects.LcRun run = e.ProcessedObject as Genesis.TransferObjects.LcRun;
                run.loadCache();
            }
        }

        /// <summary>
        /// Counterpart to Exporter_EntryProcessing: releases the run's stored items after its
        /// export.
        /// </summary>
        private void Exporter_EntryProcessed(object sender, EntryProcessEventArgs e)
        {
            if (e.ProcessedObject is Genesis.TransferObjects.LcRun)
            {
                Genesis.TransferObjects.LcRun run = e.ProcessedObject as Genesis.TransferObjects.LcRun;
                run.clearStorageItems();
            }
            
        }

        /// <summary>
        /// Same loop as exportUsingModifiedFullSchemas, but over the given schemas unchanged.
        /// Nothing is exported when schemaList is null, and report exports pass the experiment's
        /// benchmark flag.
        /// </summary>
        private void exportUsingSimpleSchemas(Genesis.TransferObjects.Experiment e)
        {
            if (schemaList != null)
            {
                for (int i = 0; i < schemaList.Count; i++)
                {
                    BatchExportController ec = new BatchExportController(e, GenesisEnvironmentUtil.Util.getReportSchemaDirPath(), exportParams[i], GenesisEnvironmentUtil.Util.SOFTWAREVERSION, new ProcessLayer.AdvancedFilters.ReportProcessPipeline());
                    ec.EntryProcessed -= new EntryProcessHandler(Exporter_EntryProcessed);
                    ec.EntryProcessed += new EntryProcessHandler(Exporter_EntryProcessed);
                    ec.EntryProcessing -= new EntryProcessHandler(Exporter_EntryProcessing);
                    ec.EntryProcessing += new EntryProcessHandler(Exporter_EntryProcessing);
                    if (exportParams[i].isKitFormat())
                    {
                        exportParams[i].TemporaryKitFileDestination = GenesisEnvironmentUtil.Util.getTempSpectralLibraryPath();
                        SoftwareVersionType version = ((AnalysisPropertiesProfile)e.AnalysisProfile).getLibraryVersionType();
                        if (e.MergedExperiment)
                        {
                            version = e.MergedKitExportVersion;
                        }
                        ec.exportKit(new KitAttribute(e.getExperimentName(), MethodType.SRM.ToString(), AssayTypes.Targeted.ToString(), true, version), schemaList[i]);
                    }
                    else
                    {
                        ec.exportReport(schemaList[i], typeof(Genesis.TransferObjects.LcRun),e.IsBenchmark);
                    }
                }
            }
        }

        /// <summary>
        /// Only one of the two export paths runs, chosen by the flag given at construction.
        /// </summary>
        internal override void execute(ref Genesis.TransferObjects.Experiment e)
        {
            if (modifySchemaBySettings)
            {
                exportUsingModifiedFullSchemas(e);
            }
            else
            {
                exportUsingSimpleSchemas(e);
            }

        }

        
        public override void abort()
        {
            
        }

        /// <summary>
        /// Version types are compared by order: EncyclopiaPublish or any later version shows the
        /// report message, and earlier ones show the library message.
        /// </summary>
        public override string getName()
        {
            if (GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.EncyclopiaPublish)
            {
                return "Exporting Report To Specified Directory...";
            }
            else return "Exporting Spectral Library...";
        }

        /// <summary>
        /// Broadcast is allowed from SED onward, by the same ordered comparison.
        /// </summary>
        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.SED;
        }

        
    }
}
