/*
 * Wraps a SimpleReportSchema as three editable properties (name, format, destination) while
 * keeping the schema itself. Static helpers list the schemas in the report schema directory, look
 * one up from its display text, create the no-schema default and unwrap a collection. Equality and
 * hash code defer to the wrapped schema.
 */
namespace ProcessLayer.Reporting
{
    using EnvironmentVariables;
    using GenesisEnvironmentUtil;
    using ReportableInterface;
    using ReportManager;
    using ReportManager.GUIElements;
    using ReportManager.Schema;
    using PropertiesManagerNS;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// This class is a wrapper for ReportSchema for the use of the PropertyEditor
    /// </summary>
    public class ReportSchemaProperty
    {
        StringProperty destinationProperty;
        StringProperty nameProperty;
        EnumProperty typeProperty;
        /// <summary>
        /// Cached schema; the getter builds one from the three properties only while this is null.
        /// </summary>
        SimpleReportSchema reportSchema;

        public SimpleReportSchema ReportSchema
        {
            get
            {
                if (null == reportSchema && null != nameProperty && null != typeProperty && null != destinationProperty)
                {
                    // Empty text or the literal "NULL" means no destination, matching how the
                    // constructor stores a null destination.
                    string dest = string.IsNullOrEmpty(destinationProperty.get()) || destinationProperty.get().Equals("NULL") ?
                        null : destinationProperty.get();
                    this.reportSchema = new SimpleReportSchema(nameProperty.get(), dest, (ReportFormat)typeProperty.get());
                }
                return reportSchema;
            }
        }

        public ReportSchemaProperty(SimpleReportSchema schema)
        {
            nameProperty = new StringProperty(schema.Label, "Schema Name");
            typeProperty = new EnumProperty(schema.Format, "Report Format");
            destinationProperty = new StringProperty(schema.Destination == null ? "NULL" : schema.Destination, "Destination");
            // Keeping the passed schema means the getter returns that same object instead of
            // building a new one.
            reportSchema = schema;
        }
        /// <summary>
        /// Leaves every field null, so ReportSchema stays null, ToString gives "Invalid" and the
        /// hash code is 0.
        /// </summary>
        private ReportSchemaProperty()
        {
        }

        public override string ToString()
        {
            if (ReportSchema != null)
            {
                return ReportSchema.Label + " (" + ReportSchema.Format.ToString() + ")";
            }
            else
                return "Invalid";
        }

        public static List<ReportSchemaProperty> getAllReportSchemas()
        {
            // Each schema read from the report schema directory becomes its own wrapper, in the
            // order returned.
            List<SimpleReportSchema> schemas = ReportSchemaHandler.getSimpleSchemas(GenesisEnvironmentUtil.Util.getReportSchemaDirPath(), true);
            List<ReportSchemaProperty> props = new List<ReportSchemaProperty>();
            foreach (SimpleReportSchema s in schemas) props.Add(new ReportSchemaProperty(s));
            return props;
        }

        public static SimpleReportSchema getReportSchemaByName(string name)
        {
            try
            {
                // name has the form SchemaName (Pivot) or SchemaName (Normal)
                ReportFormat t = ReportFormat.UNKNOWN;

                // Example: "Peptides (Pivot)" drops its 8-character suffix and becomes
                // Peptides_Pivot.rs with format PIVOT; "Peptides (Normal)" drops 9 characters and
                // becomes Peptides.rs. Any other text returns null.
                if (name.EndsWith(" (Pivot)"))
                {
                    name = name.Substring(0, name.Length - 8);
                    name = name + "_Pivot.rs";
                    t = ReportFormat.PIVOT;
                }
                else if (name.EndsWith(" (Normal)"))
                {
                    name = name.Substring(0, name.Length - 9);
                    name = name + ".rs";
                    t = ReportFormat.NORMAL;
                }
                else
                {
                    return null;
                }

                string path = GenesisEnvironmentUtil.Util.getReportSchemaDirPath() + "/" + name;

                // If the file is missing, the handler's default schema for the parsed format is
                // returned instead.
                if (File.Exists(path))
                {
                    return ReportSchemaHandler.getSimpleSchema(path, true);
                }
                else if (ReportFormat.UNKNOWN != t)
                {
                    return ReportSchemaHandler.getDefaultReportSchema(t);
                }
            }
            catch
            { }
            // Any exception, including one from a null name, ends here with null.
            return null;
        }

        public static ReportSchemaProperty getDefaultSchemaProperty()
        {
            // The label is the display name of NO_REPORT_SCHEMA, with no destination and the
            // NORMAL format.
            return new ReportSchemaProperty(new SimpleReportSchema(
                EnumPropertyDisplayName.GetDisplayName(ReportManager.GUIElements.ReportView.ReportSchemaType.NO_REPORT_SCHEMA),
                null, ReportFormat.NORMAL
                ));
        }

        public static SimpleReportSchema[] ToReportSchemas(IEnumerable<ReportSchemaProperty> properties)
        {
            List<SimpleReportSchema> schemas = new List<SimpleReportSchema>();
            // Wrappers whose schema resolves to null are left out; the order is otherwise kept.
            foreach (ReportSchemaProperty prop in properties)
            {
                if (prop.ReportSchema != null) {
                    schemas.Add(prop.ReportSchema);
                }
            }
            return schemas.ToArray();
        }
        public override int GetHashCode()
        {
            if (ReportSchema != null)
                return ReportSchema.GetHashCode();
            else
                return 0;
        }

        public override bool Equals(object obj)
        {
            if (obj is ReportSchemaProperty)
            {
                ReportSchemaProperty other = (ReportSchemaProperty)obj;
                // Two wrappers with null schemas compare equal, which fits their shared hash code
                // of 0; one null and one set compare unequal.
                if (ReportSchema != null && other.ReportSchema != null)
                    return ReportSchema.Equals(other.ReportSchema);
                else
                    return ReportSchema == other.ReportSchema;
            }
            return false;
        }
    }
}
