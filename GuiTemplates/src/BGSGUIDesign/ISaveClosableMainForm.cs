namespace GuiTemplates.BGSGUIDesign
{
    /// <summary>
    /// Marks the program's main window, the form whose closing ends the program.
    /// </summary>
    public interface ISaveClosableMainForm
    {
    }
}
