namespace FragLib.TransferObjects
{
    /// <summary>
    /// Neutral losses with a known meaning. NO_LOSS is 0, so an unparsed value means no loss. The
    /// callers spell several members in different ways; each other spelling is an alias of the same
    /// value.
    /// </summary>
    public enum CommonLossTypes
    {
        NO_LOSS = 0,
        NoLoss = NO_LOSS,
        NoLossType = NO_LOSS,
        None = NO_LOSS,
        NONE = NO_LOSS,

        H2O = 1,
        WATER = H2O,

        NH3 = 2,
        AMMONIA = NH3,

        /// <summary>
        /// H3PO4 (98 Da), the loss that leaves a dehydrated residue behind a phosphorylation.
        /// </summary>
        PHOSPHORIC_ACID = 3,
        NL98 = PHOSPHORIC_ACID,
        PhosphorylatedDehydrated = PHOSPHORIC_ACID,

        PHOSPHORIC_ACID_LW = 4,

        /// <summary>
        /// C8H13NO5 (203 Da).
        /// </summary>
        SIALIC_ACID_LW = 5,
        NL203 = SIALIC_ACID_LW,

        HPO3 = 6,

        /// <summary>
        /// A loss built from a formula, e.g. a modification-specific one.
        /// </summary>
        NEW_LOSS = 7,
        UNKNOWN = NEW_LOSS
    }
}
