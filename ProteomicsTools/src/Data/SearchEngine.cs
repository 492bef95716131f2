namespace ProteomicsTools.Data
{
    /// <summary>
    /// The search engine a result came from; SearchEngine is this program's own. Other spellings
    /// of an engine are aliases of the same value.
    /// </summary>
    public enum SearchEngine
    {
        SearchEngine,
        GenericText,
        MaxQuant,
        MAXQUANT = MaxQuant,
        ProteomeDiscoverer,
        PROTEOMEDISCOVERER = ProteomeDiscoverer,
        PROTEOME_DISCOVERER = ProteomeDiscoverer,
        PD = ProteomeDiscoverer,
        ProteinPilot,
        PROTEIN_PILOT = ProteinPilot,
        PPS = ProteinPilot,
        ProteinProspector,
        GPS,
        Skyline,
        BGS_FACTORY
    }
}
