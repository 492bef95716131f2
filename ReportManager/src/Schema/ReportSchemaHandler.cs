using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EnvironmentVariables;
using MessageLoggerNS;
using ReportableInterface;
using ReportManager.GUIElements;
using ReportManager.GUIElements.ReportView;
using ReportManager.Serialization;

namespace ReportManager.Schema
{
    /// <summary>
    /// Saves, lists, reads and deletes report schemas. A schema file "&lt;key&gt;.rs" (pivot
    /// schemas "&lt;key&gt;_Pivot.rs") is plain text, one entry per line, its fields separated by
    /// tabs and escaped as in URLs:
    /// REPORTSCHEMA key format locked / COLUMN collectionKey fieldName header visible /
    /// FILTER id active filterType values... / INITIALIZER id active values... /
    /// PROCESS id active values... A collection value (the strings of a WHERE_IN filter) is
    /// written as its items. Besides the files, the built-in default schema has no file.
    /// </summary>
    public static class ReportSchemaHandler
    {
        private const string SCHEMA = "REPORTSCHEMA";
        private const string COLUMN = "COLUMN";
        private const string FILTER = "FILTER";
        private const string INITIALIZER = "INITIALIZER";
        private const string PROCESS = "PROCESS";

        public static string getSchemaFileExtension()
        {
            return ".rs";
        }

        public static string getSchemaFileNameAddition(ReportFormat format)
        {
            return format == ReportFormat.PivotReport ? "_Pivot" : "";
        }

        /// <summary>
        /// Writes the schema to dest from the column state and the filter, initializer and
        /// process nodes of the report panel.
        /// </summary>
        public static void saveSchema(List<ReportColumn> columns, List<FilterNode> filters, List<InitializerNode> initializers, List<ProcessNode> processes, string dest, bool locked, ReportFormat format, string schemaKey)
        {
            List<string> lines = new List<string>();
            lines.Add(line(SCHEMA, schemaKey, format, locked));
            foreach (ReportColumn column in columns)
            {
                lines.Add(line(COLUMN, column.getCollectionKey(), column.FieldName, column.HeaderText, column.IsVisible));
            }
            foreach (FilterNode filter in filters)
            {
                lines.Add(line(FILTER, filter.FilterMeta.getReportableId(), filter.Checked, filter.FilterType, filter.Select(p => (object)p.ParameterValue)));
            }
            foreach (InitializerNode initializer in initializers)
            {
                lines.Add(line(INITIALIZER, initializer.InitializerMeta.getReportableId(), initializer.Checked, initializer.Select(p => (object)p.ParameterValue)));
            }
            foreach (ProcessNode process in processes)
            {
                lines.Add(line(PROCESS, process.Meta.getReportableId(), process.Process.Active, process.Process.getParameters()));
            }
            SchemaSerializer.serializeSchema(lines.ToArray(), dest);
        }

        /// <summary>
        /// The lines of a schema file, as copied on import.
        /// </summary>
        public static IEnumerable<string> readSchema(string path)
        {
            return File.ReadAllLines(path);
        }

        /// <summary>
        /// Reads a schema file. Parameter values come back as strings, in their saved order.
        /// </summary>
        public static void readSchema(string path, ref List<ReportColumn> columns, ref Dictionary<string, UserSelectedFilter> filters, ref Dictionary<string, UserSelectedInitializer> initializers, ref Dictionary<string, UserSelectedFilter> processes, ref bool locked, ref ReportFormat format, ref string schemaKey)
        {
            columns = new List<ReportColumn>();
            filters = new Dictionary<string, UserSelectedFilter>();
            initializers = new Dictionary<string, UserSelectedInitializer>();
            processes = new Dictionary<string, UserSelectedFilter>();
            foreach (string text in File.ReadAllLines(path))
            {
                string[] f = text.Split('\t').Select(Uri.UnescapeDataString).ToArray();
                if (f[0] == SCHEMA && f.Length >= 4)
                {
                    schemaKey = f[1];
                    format = (ReportFormat)Enum.Parse(typeof(ReportFormat), f[2]);
                    locked = bool.Parse(f[3]);
                }
                else if (f[0] == COLUMN && f.Length >= 5)
                {
                    columns.Add(new ReportColumn(f[1], f[2], f[3], bool.Parse(f[4])));
                }
                else if (f[0] == FILTER && f.Length >= 4)
                {
                    UserSelectedFilter filter = new UserSelectedFilter(null, bool.Parse(f[2]), (FilterType)Enum.Parse(typeof(FilterType), f[3]));
                    filter.Parameters = f.Skip(4).Cast<object>().ToList();
                    filters[f[1]] = filter;
                }
                else if (f[0] == INITIALIZER && f.Length >= 3)
                {
                    UserSelectedInitializer initializer = new UserSelectedInitializer(null, bool.Parse(f[2]));
                    initializer.Parameters = f.Skip(3).Cast<object>().ToList();
                    initializers[f[1]] = initializer;
                }
                else if (f[0] == PROCESS && f.Length >= 3)
                {
                    UserSelectedFilter process = new UserSelectedFilter(null, bool.Parse(f[2]), FilterType.WHERE_MISC);
                    process.Parameters = f.Skip(3).Cast<object>().ToList();
                    processes[f[1]] = process;
                }
            }
        }

        /// <summary>
        /// The schema saved in the file, or null when it cannot be read. The flag the callers
        /// pass for the edition does not change how a schema reads.
        /// </summary>
        public static ReportSchema getSchema(string path, bool isSharePeptide)
        {
            try
            {
                List<ReportColumn> columns = null;
                Dictionary<string, UserSelectedFilter> filters = null;
                Dictionary<string, UserSelectedInitializer> initializers = null;
                Dictionary<string, UserSelectedFilter> processes = null;
                bool locked = false;
                ReportFormat format = ReportFormat.Normal;
                string key = Path.GetFileNameWithoutExtension(path);
                readSchema(path, ref columns, ref filters, ref initializers, ref processes, ref locked, ref format, ref key);
                ReportSchema schema = new ReportSchema(key, key, locked, format);
                schema.Columns = columns;
                schema.Filters = filters;
                schema.Initializers = initializers;
                schema.Processes = processes;
                schema.Destination = path;
                return schema;
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine("Report schema " + path + ": " + e.Message, ErrorLevel.WARNING, MessageType.FILE, e);
                return null;
            }
        }

        /// <summary>
        /// The built-in default schema for the normal and the pivot report (when the caller has a
        /// default schema, the built-in one or a saved one), then every readable schema file in
        /// the folder, by file name. The report panel sorts them into its groups by format.
        /// </summary>
        public static List<ReportSchema> getSchemas(string schemaDirPath, string defaultSchema, ReportFormat format, bool isSharePeptide)
        {
            List<ReportSchema> schemas = new List<ReportSchema>();
            if (!string.IsNullOrEmpty(defaultSchema))
            {
                string name = EnumPropertyDisplayName.GetDisplayName(ReportSchemaType.Default);
                foreach (ReportFormat f in new ReportFormat[] { ReportFormat.Normal, ReportFormat.PivotReport })
                {
                    ReportSchema schema = new ReportSchema(name, name, true, f);
                    schema.Filters = new Dictionary<string, UserSelectedFilter>();
                    schema.Initializers = new Dictionary<string, UserSelectedInitializer>();
                    schema.Processes = new Dictionary<string, UserSelectedFilter>();
                    schemas.Add(schema);
                }
            }
            if (Directory.Exists(schemaDirPath))
            {
                foreach (string path in Directory.GetFiles(schemaDirPath, "*" + getSchemaFileExtension()).OrderBy(p => p, StringComparer.Ordinal))
                {
                    ReportSchema schema = getSchema(path, isSharePeptide);
                    if (schema != null)
                    {
                        schemas.Add(schema);
                    }
                }
            }
            return schemas;
        }

        /// <summary>
        /// The label, file and format of a schema file, or null when it cannot be read.
        /// </summary>
        public static SimpleReportSchema getSimpleSchema(string path, bool isSharePeptide)
        {
            ReportSchema schema = getSchema(path, isSharePeptide);
            return schema != null ? new SimpleReportSchema(schema.Label, path, schema.Format) : null;
        }

        public static List<SimpleReportSchema> getSimpleSchemas(string schemaDirPath, bool isSharePeptide)
        {
            return getSchemas(schemaDirPath, null, ReportFormat.Normal, isSharePeptide)
                .Select(s => new SimpleReportSchema(s.Label, s.Destination, s.Format)).ToList();
        }

        /// <summary>
        /// The built-in default schema of the format; it has no file.
        /// </summary>
        public static SimpleReportSchema getDefaultReportSchema(ReportFormat format)
        {
            return new SimpleReportSchema(EnumPropertyDisplayName.GetDisplayName(ReportSchemaType.Default), null, format);
        }

        /// <summary>
        /// Deletes the schema file; false when it could not be deleted.
        /// </summary>
        public static bool tryToDeleteSchema(string path)
        {
            try
            {
                File.Delete(path);
                return !File.Exists(path);
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine("Report schema " + path + ": " + e.Message, ErrorLevel.WARNING, MessageType.FILE, e);
                return false;
            }
        }

        /// <summary>
        /// One line of escaped fields; collections are written as their items, null as an empty
        /// field, numbers in the invariant culture.
        /// </summary>
        private static string line(params object[] fields)
        {
            List<string> texts = new List<string>();
            foreach (object field in fields)
            {
                if (field is IEnumerable && !(field is string))
                {
                    foreach (object item in (IEnumerable)field)
                    {
                        if (item is IEnumerable && !(item is string))
                        {
                            texts.AddRange(((IEnumerable)item).Cast<object>().Select(text));
                        }
                        else
                        {
                            texts.Add(text(item));
                        }
                    }
                }
                else
                {
                    texts.Add(text(field));
                }
            }
            return string.Join("\t", texts.Select(Uri.EscapeDataString));
        }

        private static string text(object value)
        {
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
