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
        Serializable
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
