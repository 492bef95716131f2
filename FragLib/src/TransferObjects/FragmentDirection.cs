namespace FragLib.TransferObjects
{
    /// <summary>
    /// Which ions may carry a loss: those holding the N-terminal side of the peptide (FIRST_SIDE),
    /// those holding the C-terminal side (SECOND_SIDE), or all (BOTH_SIDE).
    /// </summary>
    public enum FragmentDirection
    {
        FIRST_SIDE,
        SECOND_SIDE,
        BOTH_SIDE
    }
}
