namespace ReportableInterface
{
    /// <summary>
    /// The user's row filters, handed to the reportable objects before they are exported.
    /// </summary>
    public interface IValidateReportableFilter
    {
        bool validate(object o, ReportValueType valueType = ReportValueType.EXPORT);
    }
}
