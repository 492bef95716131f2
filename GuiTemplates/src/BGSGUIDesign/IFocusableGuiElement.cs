namespace GuiTemplates.BGSGUIDesign
{
    /// <summary>
    /// A page that is told when it is shown and that may refuse to be left, for example while it
    /// holds unsaved changes.
    /// </summary>
    public interface IFocusableGuiElement
    {
        /// <summary>
        /// Called after the page has become the shown one.
        /// </summary>
        void SetFocus();

        /// <summary>
        /// Called before another page is shown; false keeps this page.
        /// </summary>
        bool LoosingFocus();
    }
}
