namespace FragLib.TransferObjects
{
    /// <summary>
    /// Fragment ion series. The values run from 0 without gaps, because fragmentation indexes arrays
    /// by them. The callers spell the series in several ways; each other spelling is an alias of
    /// the same value.
    /// </summary>
    public enum IonTypes
    {
        A = 0,
        a = A,

        /// <summary>
        /// N-terminal fragment without the C-terminal water.
        /// </summary>
        B = 1,
        b = B,
        B_ION = B,
        ion_b = B,
        NTerm = B,

        C = 2,
        c = C,
        C_Ion = C,

        X = 3,
        x = X,
        CTermWater = X,

        /// <summary>
        /// C-terminal fragment with the C-terminal water.
        /// </summary>
        Y = 4,
        y = Y,
        Y_ION = Y,
        ion_y = Y,
        CTerm = Y,

        /// <summary>
        /// C-terminal radical fragment (z-dot).
        /// </summary>
        Z = 5,
        z = Z,
        zdot = Z,
        Z_dot_Ion = Z,
        CTermRadical = Z,

        Precursor = 6,
        pre = Precursor,

        IMMONIUM = 7,
        IMMON = IMMONIUM,

        /// <summary>
        /// A fragment given only by its mass in Dalton, with no ion series.
        /// </summary>
        Da = 8,

        unknown = 9,
        UNKNOWN = unknown,
        NotSetIonType = unknown,
        NONE = unknown,
        Other = unknown,
        DUMMY_ION = unknown
    }
}
