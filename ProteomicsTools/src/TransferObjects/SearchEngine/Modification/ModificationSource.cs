namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    /// <summary>
    /// Where a modification definition came from. _SGS is this program's own definition and
    /// AGGREGATE_EXPORT the form used when modifications are exported. Other spellings of a source
    /// are aliases of the same value.
    /// </summary>
    public enum ModificationSource
    {
        User,
        _SGS,
        AGGREGATE_EXPORT,
        MaxQuant,
        MAXQUANT = MaxQuant,
        ProteinPilot,
        Protein_Pilot = ProteinPilot,
        PTM_P_SOURCE = ProteinPilot,
        PD
    }
}
