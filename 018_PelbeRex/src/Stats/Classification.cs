namespace PelbeRex.Stats
{
    public enum Classification
    {
        /// <summary>
        /// Marks an entry as a decoy or a non-decoy.
        /// </summary>
        Decoy, NoDecoy
    }
}
