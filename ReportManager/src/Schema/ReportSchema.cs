using System.Collections.Generic;
using System.IO;
using ReportableInterface;
using ReportManager.GUIElements;
using ReportManager.GUIElements.ReportView;

namespace ReportManager.Schema
{
    /// <summary>
    /// the schema definition of a report.  
    /// 
    /// basically, we need to store the list of report columns, their order and visibility, what filters are selected
    /// (and the filter's user defined parameters), the same for the initializers, and what reportable features are
    /// being used in the report.   
    /// </summary>
    public class ReportSchema : IReportSchema
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSchema"/> class.
        /// </summary>
        public ReportSchema(string label, string key, bool locked, ReportFormat format)
        {
            Label = label;
            Key = key;
            Locked = locked;
            Format = format;
        }

        /// <summary>
        /// Returns true if the report schema is a simple report schema.
        /// </summary>
        /// <returns>Always returns false</returns>
        public bool isSimpleReportSchema()
        {
            return false;
        }

        /// <summary>
        /// Stores the given report settings in this schema and saves them to the destination file.
        /// The file is stored with a .rs extension.
        /// </summary>
        /// <param name="schemaKey"></param>
        /// <param name="columnList"></param>
        /// <param name="filterList"></param>
        /// <param name="initializerList"></param>
        /// <param name="processList"></param>
        /// <param name="dest"></param>
        /// <param name="format"></param>
        /// <param name="kitProtected"></param>
        public void saveSchema(string schemaKey, List<ReportColumn> columnList, List<FilterNode> filterList,
                               List<InitializerNode> initializerList, List<ProcessNode> processList, string dest,
                               ReportFormat format, bool kitProtected = false)
        {
            // store all the visible columns, and their orders within the report
            Columns = columnList;

            // Declared outside the block below because Filters is assigned from it at the end.
            Dictionary<string, UserSelectedFilter> filterMap = new Dictionary<string, UserSelectedFilter>();
            // next we transform the filter list into a dictionary with the key the reportable's key, and the data in the
            // dictionary has an array of its parameter objects, and a bool for if it is selected as an optional feature
            // for the report
            {
                Dictionary<string, UserSelectedInitializer> initializerMap =
                    new Dictionary<string, UserSelectedInitializer>();
                Dictionary<string, UserSelectedFilter> processMap =
                    new Dictionary<string, UserSelectedFilter>();
                foreach (ProcessNode reportProcess in processList)
                {
                    UserSelectedFilter usf =
                        new UserSelectedFilter(reportProcess.Meta, reportProcess.Process.Active, FilterType.INTERNAL);
                    usf.Parameters = reportProcess.Process.getParameters();
                    // Add throws on a duplicate reportable ID, so each process, filter and
                    // initializer may appear only once per list.
                    processMap.Add(reportProcess.Meta.getReportableId(), usf);
                }

                foreach (FilterNode reportFilter in filterList)
                {
                    List<object> parameters = new List<object>();
                    // Parameter values are stored in the order the parameter nodes appear, so they
                    // must match the reportable's parameter order when read back.
                    foreach (ParameterNode pn in reportFilter)
                    {
                        parameters.Add(pn.ParameterValue);
                    }

                    UserSelectedFilter usf = new UserSelectedFilter(
                        reportFilter.FilterMeta,
                        reportFilter.Checked,
                        FilterType.INTERNAL);

                    usf.Parameters = parameters;

                    filterMap.Add(reportFilter.FilterMeta.getReportableId(), usf);
                }

                foreach (InitializerNode reportInitializer in initializerList)
                {
                    List<object> parameters = new List<object>();
                    foreach (ParameterNode pn in reportInitializer)
                    {
                        parameters.Add(pn.ParameterValue);
                    }

                    UserSelectedInitializer usi =
                        new UserSelectedInitializer(reportInitializer.InitializerMeta, reportInitializer.Checked);
                    usi.Parameters = parameters;

                    initializerMap.Add(reportInitializer.InitializerMeta.getReportableId(), usi);
                }

                // The file-name addition uses the format argument, and the Format property is
                // updated to match it.
                Format = format;
                if (!dest.EndsWith(".rs"))
                {
                    // Paths that already end in .rs are used as given, so calling save again does
                    // not append the suffix twice.
                    dest = dest + ReportSchemaHandler.getSchemaFileNameAddition(format) +
                           ReportSchemaHandler.getSchemaFileExtension();
                }

                // finally, we store the destination and the locked status of the report
                Filters = filterMap;
                Initializers = initializerMap;
                Processes = processMap;
                // The stored Locked flag is replaced by kitProtected, which defaults to false, so
                // a save that leaves it out unlocks the schema.
                Locked = kitProtected;
                Destination = dest;
                // The in-memory fields are set first, then the file is written. If writing throws,
                // this object still holds the new settings.
                ReportSchemaHandler.saveSchema(columnList, filterList, initializerList, processList, dest, kitProtected,
                                               format, schemaKey);
            }
        }

        /// <summary>
        /// the label that defines the report in the report manager tree view
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// the key that points to the report template with for we the report needs to fill data into.
        /// every report schema needs to point to a report template.  if the template is modified, the user probably
        /// needs to recreate the report schema
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// returns the filename of the report schema 
        /// (without the extension), or the label if no destination is set
        /// </summary>
        public string FileName
        {
            get
            {
                // Falls back to the label when no file has been saved yet.
                return string.IsNullOrEmpty(Destination) ? Label : Path.GetFileNameWithoutExtension(Destination);
            }
        }

        /// <summary>
        /// a boolean indicating if the report is locked by a kit. kit locked reports cannot be modified
        /// </summary>
        public bool Locked { get; set; }

        private readonly List<ReportColumn> myColumns = new List<ReportColumn>();

        /// <summary>
        /// the list of report columns and their respective orders
        /// </summary>
        public List<ReportColumn> Columns
        {
            get
            {
                return myColumns;
            }

            set
            {
                // The setter copies each column, so later edits to the caller's list or its
                // columns do not change this schema. Assigning null throws after the old columns
                // are cleared.
                myColumns.Clear();
                foreach (ReportColumn column in value)
                {
                    // Only the collection key, field name, header text and visibility are copied,
                    // and the columns keep their list order.
                    myColumns.Add(new ReportColumn(
                                      column.getCollectionKey(),
                                      column.FieldName,
                                      column.HeaderText,
                                      column.IsVisible));
                }
            }
        }

        /// <summary>
        /// the list of filter functions that the report should fill, and their respective filter parameter values
        /// </summary>
        public Dictionary<string, UserSelectedFilter> Filters { get; set; }

        /// <summary>
        /// the list of initializers of the report and their respective parameter values
        /// </summary>
        public Dictionary<string, UserSelectedInitializer> Initializers { get; set; }

        /// <summary>
        /// the list of processes of the report and their respective parameter values
        /// </summary>
        public Dictionary<string, UserSelectedFilter> Processes { get; set; }


        public override string ToString()
        {
            return Label;
        }

        public string Destination { get; set; }

        public ReportFormat Format { get; set; }
    }
}
