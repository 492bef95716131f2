namespace PelbeRex.Stats
{
    public enum Classification
    {
        /// <summary>
        /// Marks an entry as a decoy or a non-decoy.
        /// </summary>
        Decoy, NoDecoy,
        // The spellings of the search (009).
        DECOY = Decoy,
        TARGET = NoDecoy,
        Target = NoDecoy
    }
}
