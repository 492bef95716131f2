namespace GuiTemplates.BGSGUIDesign
{
    /// <summary>
    /// Raised by TELVOTROMainGuiPanel before (cancelable) and after it switches pages.
    /// </summary>
    public delegate void SelectedPageChangedEventHandler(object sender, SelectedPageChangedEventArgs e);
}
