using EnvironmentVariables;
using ReportableInterface;

namespace ReportManager.ReportAttributes
{
    /// <summary>
    /// Undeveloped Class Idea for Defining Report Process Pipelines.
    /// </summary>
    public class ReportableProcess
    {

        /// <summary>
        /// Undeveloped Constructor
        /// </summary>
        /// <param name="label"></param>
        /// <param name="id"></param>
        public ReportableProcess(string label, string id)
        {
            
        }
    }
}
