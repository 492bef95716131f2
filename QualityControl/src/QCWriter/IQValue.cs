using System;

namespace QualityControl.QCWriter
{
    /// <summary>
    /// The kinds of QC value that can be written.
    /// </summary>
    public enum QcValueType
    {
        Meta,
        Simple,
        Serializable,

        /// <summary>
        /// The kind the search engine's run (017 SuperRun) names for its identification counts;
        /// written like Simple.
        /// </summary>
        ProgenesisIdentification,
        // The spellings of the library data model (005) for a simple value.
        Single = Simple,
        Decimal = Simple,
        Local = Simple,
        DOUBLE = Simple
    }

    /// <summary>
    /// A QC value identified by its QC ID, along with whether it qualifies for QC.
    /// </summary>
    public interface IQcValue
    {
        String getQcId();

        bool isQcQualified();
    }
}
