
/*
 * Declares a delegate for finalize-panel data events and an enum of library generation sources.
 * Enum names are written into metadata as text.
 */
namespace KitFilePackageManagement
{
    public delegate void FinalizePanelData(object sender, FinalizePanelDataArgs e);

    public enum LibraryGenerationType
    {
        Spectronaut,
        Imported,
        Peptide,
        Precursor,
        Transition,
        SpectraLibrary
    };

}
