namespace ReportableInterface
{
    /// <summary>
    /// The attribute of a member that switches the filter with this id on or off.
    /// </summary>
    public interface IReportableFilterSwitch
    {
        string Id { get; }
    }
}
