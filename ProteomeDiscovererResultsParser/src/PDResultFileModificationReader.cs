/*
 * Supplies the .pdResult variant of the modification reader: the query that the base class's
 * loadModifications runs, joining each found modification to its residues, and the translation of
 * the file's position codes into ModificationPositionType. These codes come in a different order
 * from the .msf ones, so they go through a lookup table rather than a cast.
 */
using System.Collections.Generic;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomeDiscovererResultsParser
{
    /// <summary>
    /// The modifications of a .pdResult file: FoundModifications, with their residues through
    /// FoundModificationsAminoAcids and AminoAcids. The ids are those of
    /// TargetPsmsFoundModifications.
    /// </summary>
    public class PDResultFileModificationReader : PDModificationReader
    {
        /// <summary>
        /// The file's position codes.
        /// </summary>
        private static readonly Dictionary<int, ModificationPositionType> POSITIONS = new Dictionary<int, ModificationPositionType>
        {
            { 0, ModificationPositionType.AnyNTerm },
            { 1, ModificationPositionType.AnyCTerm },
            { 2, ModificationPositionType.ProteinCTerm },
            { 3, ModificationPositionType.ProteinNTerm },
            { 4, ModificationPositionType.Anywhere }
        };

        protected override string getModificationQuery()
        {
            // The left joins keep a modification that has no residue row; its one-letter code is
            // then null, which loadModifications records as the site "_".
            return "SELECT M.[ModificationID], M.[Name], M.[DeltaMonoisotopicMass], M.[Substitution], M.[LeavingGroup], M.[PositionType], A.[OneLetterCode] "
                + "FROM FoundModifications M LEFT JOIN FoundModificationsAminoAcids MA ON MA.[FoundModificationsModificationID] = M.[ModificationID] "
                + "LEFT JOIN AminoAcids A ON A.[AminoAcidID] = MA.[AminoAcidsAminoAcidID]";
        }

        protected override ModificationPositionType getPositionType(int positionCode)
        {
            ModificationPositionType position;
            // An unlisted code such as 7 yields Unknown rather than an undefined enum value.
            return POSITIONS.TryGetValue(positionCode, out position) ? position : ModificationPositionType.Unknown;
        }
    }
}
