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
        /// The kinds the data objects of the search engine and the library generation name for
        /// their simple values; written like Simple.
        /// </summary>
        ProgenesisIdentification,
        Single,
        Decimal,
        Local,
        DOUBLE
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
