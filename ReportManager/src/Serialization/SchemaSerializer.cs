using System.IO;

namespace ReportManager.Serialization
{
    /// <summary>
    /// Writes report schema files (.rs). A schema is first written to a temporary file beside its
    /// destination and then moved over it, so that the schema folder's watcher never sees a half
    /// written schema: it ignores files ending in TEMP_SCHEMA_STRING.
    /// </summary>
    public static class SchemaSerializer
    {
        public const string TEMP_SCHEMA_STRING = ".tmp";

        public static void serializeSchema(string[] content, string destination)
        {
            string temp = destination + TEMP_SCHEMA_STRING;
            File.WriteAllLines(temp, content);
            if (File.Exists(destination))
            {
                File.Delete(destination);
            }
            File.Move(temp, destination);
        }
    }
}
