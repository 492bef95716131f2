/*
 * Holds the display name, method type, assay type, edit flag and export version that describe one
 * kit for export code, all as settable properties.
 */
using EnvironmentVariables;

namespace ReportManager.GUIElements.Export
{
    public class KitAttribute
    {
        /// <summary>
        /// FileName is the only property this constructor leaves unset, so it stays null until
        /// assigned.
        /// </summary>
        public KitAttribute(string name, string methodType, string assayType, bool editable, SoftwareVersionType exportVersion)
        {
            this.DisplayName = name;
            this.MethodType = methodType;
            this.Editable = editable;
            this.AssayType = assayType;
            this.ExportVersion = exportVersion;
        }

        public SoftwareVersionType ExportVersion { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string MethodType { get; set; }
        public bool Editable { get; set; }
        public string AssayType { get; set; }
    }
}
