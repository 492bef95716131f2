namespace ProteomicsTools.Data
{
    /// <summary>
    /// The acquisition method of a run. Other spellings of a method are aliases of the same value.
    /// </summary>
    public enum MethodType
    {
        UNKNOWN = 0,
        METHOD_TYPE_UNKOWN = UNKNOWN,

        /// <summary>
        /// Data-dependent acquisition.
        /// </summary>
        Shotgun = 1,
        DDA = Shotgun,

        DIA = 2,

        MRM = 3,
        SRM = MRM,

        PRM = 4,

        AUTO = 5,
        ID = 6,
        Quant = 7,
        Survey = 8
    }
}
