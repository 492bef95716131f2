/*
 * Concrete report pipeline whose initialize hook does nothing beyond the base class.
 */
using ReportManager.ReportAttributes;
using ReportableInterface;

namespace ProcessLayer.AdvancedFilters
{
    public class ReportProcessPipeline : AReportableProcessPipeline
    {
        protected override void initialize()
        {
        }
    }
}
