using System.Collections.Generic;

namespace ReportableInterface
{
    /// <summary>
    /// An initializer as the user set it: on or off, and its parameter values in the order of the
    /// initializer method's parameters.
    /// </summary>
    public class UserSelectedInitializer
    {
        public UserSelectedInitializer(IReportableValue attribute, bool active)
        {
            this.Attribute = attribute;
            this.Active = active;
            this.Parameters = new List<object>();
        }

        public IReportableValue Attribute { get; set; }

        public bool Active { get; set; }

        public List<object> Parameters { get; set; }
    }
}
