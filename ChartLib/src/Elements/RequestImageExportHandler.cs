namespace ChartLib.Elements
{
    /// <summary>
    /// Raised before a chart image is exported, so that listeners may change the file name.
    /// </summary>
    public delegate void RequestImageExportHandler(object sender, RequestImageExportArgs e);
}
