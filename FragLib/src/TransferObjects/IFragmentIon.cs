namespace FragLib.TransferObjects
{
    /// <summary>
    /// A fragment ion as the loss rules see it: its series and its number of residues.
    /// </summary>
    public interface IFragmentIon
    {
        ushort Position { get; }

        IonTypes Type { get; }
    }
}
