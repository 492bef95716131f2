namespace ProteomicsTools.GUIElements
{
    /// <summary>
    /// Raised when an element is picked from the periodic table.
    /// </summary>
    public delegate void ElementSelectedEventHandler(object sender, ChemicalElement element);
}
