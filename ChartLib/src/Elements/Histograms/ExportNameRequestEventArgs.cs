using System;

namespace ChartLib.Elements.Histograms
{
    /// <summary>
    /// The file name suggested for an export of the given entity; listeners may replace it.
    /// </summary>
    public class ExportNameRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The object whose data is exported
        /// </summary>
        public readonly object Entity;

        /// <summary>
        /// The kind of export, or null
        /// </summary>
        public readonly string ExportType;

        public string ExportFileName { get; set; }

        public ExportNameRequestEventArgs(object entity, string exportFileName, string exportType)
        {
            Entity = entity;
            ExportFileName = exportFileName;
            ExportType = exportType;
        }
    }
}
