using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomeDiscovererResultsParser
{
    /// <summary>
    /// The modifications of an .msf file: AminoAcidModifications, with their residues through
    /// AminoAcidModificationsAminoAcids and AminoAcids. The ids are those of
    /// PeptidesAminoAcidModifications and PeptidesTerminalModifications.
    /// </summary>
    public class MSFFileModificationReader : PDModificationReader
    {
        protected override string getModificationQuery()
        {
            return "SELECT M.[AminoAcidModificationID], M.[ModificationName], M.[DeltaMass], M.[Substitution], M.[LeavingGroup], M.[PositionType], A.[OneLetterCode] "
                + "FROM AminoAcidModifications M LEFT JOIN AminoAcidModificationsAminoAcids MA ON MA.[AminoAcidModificationID] = M.[AminoAcidModificationID] "
                + "LEFT JOIN AminoAcids A ON A.[AminoAcidID] = MA.[AminoAcidID]";
        }

        /// <summary>
        /// The file counts 0 anywhere, 1 and 2 any N-/C-terminus, 3 and 4 protein N-/C-terminus,
        /// as the enum does.
        /// </summary>
        protected override ModificationPositionType getPositionType(int positionCode)
        {
            return (ModificationPositionType)positionCode;
        }
    }
}
