namespace FragLib.TransferObjects
{
    /// <summary>
    /// Tells which end of the peptide an ion series holds: a, b and c ions count residues from the
    /// N-terminus (left side), all other series from the C-terminus.
    /// </summary>
    public class IonTypeSide
    {
        private static readonly IonTypeSide instance = new IonTypeSide();

        private IonTypeSide()
        {
        }

        public static IonTypeSide getInstance()
        {
            return instance;
        }

        public bool fromLeftSide(IonTypes type)
        {
            return type == IonTypes.A || type == IonTypes.B || type == IonTypes.C;
        }

        /// <summary>
        /// A loss found on the N-terminal side (FIRST_SIDE) is carried only by left-side ions, one
        /// on the C-terminal side (SECOND_SIDE) only by the others.
        /// </summary>
        public bool validForGivenDirection(IonTypes type, FragmentDirection direction)
        {
            switch (direction)
            {
                case FragmentDirection.FIRST_SIDE:
                    return fromLeftSide(type);
                case FragmentDirection.SECOND_SIDE:
                    return !fromLeftSide(type);
                default:
                    return true;
            }
        }
    }
}
