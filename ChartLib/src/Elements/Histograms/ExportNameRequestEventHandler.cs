namespace ChartLib.Elements.Histograms
{
    /// <summary>
    /// Raised before an export so that listeners may set the suggested file name.
    /// </summary>
    public delegate void ExportNameRequestEventHandler(object sender, ExportNameRequestEventArgs e);
}
