using System;

namespace ChartLib.Elements
{
    /// <summary>
    /// The file name suggested for a chart image export; listeners may replace it.
    /// </summary>
    public class RequestImageExportArgs : EventArgs
    {
        public string ExportFileName { get; set; }
    }
}
