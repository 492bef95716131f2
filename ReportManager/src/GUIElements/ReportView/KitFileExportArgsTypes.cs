using System;
using System.Collections.Generic;
using System.Linq;
using ReportManager.GUIElements.Export;
using System.IO;

namespace ReportManager.GUIElements.ReportView
{
    /// <summary>
    /// Event arguments for when a kit has been suecessfuly exported
    /// </summary>
    [Serializable]
    public class KitExportFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// the path the kit file was saved at.
        /// </summary>
        public readonly String kitPath;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="kitPath">the path the kit file was saved at.</param>
        public KitExportFinishedEventArgs(String kitPath)
        {
            // Stored as given; the constructor does not check or normalise the path.
            this.kitPath = kitPath;
        }
    }

    /// <summary>
    /// Event arguments class for any events fired as a new Reportable Object is being processed.
    /// </summary>
    [Serializable]
    public class EntryProcessEventArgs : EventArgs
    {
        /// <summary>
        /// Processed Object
        /// </summary>
        public readonly Object ProcessedObject;

        /// <summary>
        /// List of all objects processed.
        /// </summary>
        public readonly List<Object> ProcessedObjects = new List<Object>();

        /// <summary>
        /// True when the gui is the main thread 
        /// </summary>
        public readonly bool isGuiBased;

        /// <summary>
        /// Filters used to determine which data is exported. if null exports all data found.
        /// </summary>
        public readonly ValidateReportableFilters FilterValidator;

        /// <summary>
        /// Creates a new container for a single processed object.
        /// </summary>
        /// <param name="processedObject">Processed Object</param>
        /// <param name="isGuiBased">True when the gui is the main thread</param>
        /// <param name="filterValidator">Filters used to determine which data is exported. if null exports all data found.</param>
        public EntryProcessEventArgs(Object processedObject, bool isGuiBased, ValidateReportableFilters filterValidator = null)
        {
            // Only ProcessedObject is set here. ProcessedObjects keeps its initializer, an empty
            // list, so handlers can enumerate it without a null check.
            this.ProcessedObject = processedObject;
            this.isGuiBased = isGuiBased;
            this.FilterValidator = filterValidator;
        }


        /// <summary>
        /// Creates a new container for a list of processed objects.
        /// </summary>
        /// <param name="processedObjects">List of all objects processed.</param>
        /// <param name="isGuiBased">True when the gui is the main thread</param>
        /// <param name="filterValidator">Filters used to determine which data is exported. if null exports all data found.</param>
        public EntryProcessEventArgs(List<Object> processedObjects, bool isGuiBased, ValidateReportableFilters filterValidator = null)
        {
            // Only the list is set here, so ProcessedObject stays null. The list is stored by
            // reference, not copied, and a null argument replaces the empty default.
            this.ProcessedObjects = processedObjects;
            this.isGuiBased = isGuiBased;
            this.FilterValidator = filterValidator;
        }
    }

    /// <summary>
    /// Event arguments for the export process. Used to track an exports progress.
    /// </summary>
    [Serializable]
    public class ExportProcessedEventArgs : EventArgs
    {
        /// <summary>
        /// How many items have been exported?
        /// </summary>
        public int totalExported;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workFinished">Percentage of work completed</param>
        /// <param name="totalWork">Total Percentage of work to complete</param>
        /// <param name="totalExported">How many items have been exported?</param>
        public ExportProcessedEventArgs(int workFinished, int totalWork, int totalExported)
        {
            // Cast to double so the division keeps its fraction before scaling. For example, 3 of
            // 4 gives 0.75, so 75; integer division would give 0.
            int localPercent = (int)(((double)workFinished / totalWork) * 100);
            // The field initializer runs before this body, so percentage is still 2 here. The
            // reported value is therefore never below 2: 1 of 100 gives 1, which is reported as 2.
            this.percentage = Math.Max(this.percentage, localPercent);
            this.totalExported = totalExported;
        }

        /// <summary>
        /// The calculcated percentage of the work finished
        /// </summary>
        public int percentage = 2;

    }



    /// <summary>
    /// Event arguments for when the export window wants to write to the database.
    /// </summary>
    [Serializable]
    public class DBExportEventArgs : EventArgs
    {
        /// <summary>
        /// The database saving data object is passed accross.
        /// </summary>
        public readonly CustomDataStructures.ReadWriteObjectStream<Dictionary<int, string>> streamedObject;
        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="streamObject">The database saving data object is passed accross.</param>
        public DBExportEventArgs(CustomDataStructures.ReadWriteObjectStream<Dictionary<int, string>> streamObject)
        {
            // The stream object is passed by reference; handlers read and write the same instance
            // the sender holds.
            this.streamedObject = streamObject;
        }
    }


    /// <summary>
    /// Meta data containing information on how to initialize the export window for a given analysis application
    /// </summary>
    public class ReportConsumerInfo
    {
        /// <summary>
        /// The version of the target application.
        /// </summary>
        public EnvironmentVariables.SoftwareVersionType Version { get; set; }

        /// <summary>
        /// Icon to use on the export window.
        /// </summary>
        public System.Drawing.Icon AppIcon { get; set; }

        /// <summary>
        /// Directory containing the reportable xsd files.
        /// </summary>
        public String SchemaDirPath { get; set; }

        /// <summary>
        /// Alternative path to use xsd files on export.
        /// </summary>
        public string MockSchemaPath { get; set; }

        /// <summary>
        /// Number of items to show before horizontal Scroll bad appears for the filter dropdowns.
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// True if the export supports kit file export
        /// </summary>
        public bool SupportsKitExport { get; set; }

        /// <summary>
        /// True if the export supports db inseration.
        /// </summary>
        public bool SupportsDBExport { get; set; }

        /// <summary>
        /// The initially selected Schema
        /// </summary>
        public String DefaultSchema { get; set; }

        /// <summary>
        /// The workflow the schema belongs to
        /// </summary>
        public int Workflow { get; set; }

        /// <summary>
        /// The primary concern of the schema. if null, infer new type.
        /// </summary>
        public Type PivotType { get; set; }

        /// <summary>
        /// The formats to report as.
        /// </summary>
        public ReportableInterface.ReportFormat DefaultReportFormat { get; set; }

        /// <summary>
        /// A temporary directory in which exports can be generated locally at.
        /// </summary>
        public string TemporaryKitFileDestination { get; set; }
        /// <summary>
        /// Maps keys to the auto complete initializers of parameterized filters.
        /// </summary>
        public Dictionary<string, ReportManager.ReportAttributes.AutoCompleteListFilterInitializer> AutoCompleteListFilterInitializerMap { get; set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="version">The version of the target application.</param>
        /// <param name="consumerIcon">Icon to use on the export window.</param>
        /// <param name="reportSchemaDirPath">Directory containing the reportable xsd files.</param>
        /// <param name="defaultReportFormat">The initially selected report format</param>
        /// <param name="displayRowCount">Number of items to show before horizontal Scroll bad appears for the filter dropdowns.</param>
        /// <param name="supportsDbExport">True if the export supports db insertion</param>
        /// <param name="supportKitExport">True if the export supports kit file export.</param>
        /// <param name="mockSchemaPath">Alternative path to use xsd files on export.</param>
        public ReportConsumerInfo(EnvironmentVariables.SoftwareVersionType version, System.Drawing.Icon consumerIcon, string reportSchemaDirPath, ReportableInterface.ReportFormat defaultReportFormat, int displayRowCount = 1000, bool supportsDbExport = false, bool supportKitExport = false, string mockSchemaPath = null)
        {
            // DefaultSchema, Workflow, PivotType and TemporaryKitFileDestination are not set here.
            // They keep their defaults (null or 0) until assigned through their setters.
            this.Version = version;
            this.AppIcon = consumerIcon;
            this.SchemaDirPath = reportSchemaDirPath;
            this.SupportsDBExport = supportsDbExport;
            this.SupportsKitExport = supportKitExport;
            // Defaults to 1000 when the caller omits it.
            this.RowCount = displayRowCount;
            this.MockSchemaPath = mockSchemaPath;
            this.DefaultReportFormat = defaultReportFormat;
            // Always starts as an empty map so callers can add entries without a null check.
            this.AutoCompleteListFilterInitializerMap = new Dictionary<string, ReportAttributes.AutoCompleteListFilterInitializer>();
        }

    }

    /// <summary>
    ///  Sent to the envelopes to have them prepare for the output of information.
    /// </summary>
    public class DataExportingEventArgs : EventArgs
    {
        /// <summary>
        /// Destination of the export process
        /// </summary>
        public readonly string Destination;

        /// <summary>
        /// The pivot type of the report.
        /// </summary>
        public readonly object ReportRoot;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dest">Destination of the export process</param>
        /// <param name="reportRoot">The pivot type of the report.</param>
        public DataExportingEventArgs(string dest, object reportRoot)
        {
            // Both values are stored as given, with no validation.
            this.Destination = dest;
            this.ReportRoot = reportRoot;
        }
    }
}
