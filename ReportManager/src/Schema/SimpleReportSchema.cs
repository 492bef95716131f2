using ReportableInterface;

namespace ReportManager.Schema
{
    /// <summary>
    /// A simple representation of a report output description, where we only need to store the path to the report's output location and what format that report is in, but don't need to otherwise retain any information.
    /// </summary>
    public class SimpleReportSchema : IReportSchema
    {
        public SimpleReportSchema(string label, string destination, ReportFormat format)
        {
            Label = label;
            Destination = destination;
            Format = format;
        }

        /// <summary>
        /// the label in the report schema tree
        /// </summary>
        public string Label { get; set; }

        public ReportFormat Format { get; set; }

        /// <summary>
        /// the destination file path
        /// </summary>
        public string Destination { get; set; }

        public override string ToString()
        {
            return Label + " (" + Format + ")";
        }

        /// <summary>
        /// Equal schemas always get equal codes because the same three fields are combined. The
        /// shifts push the high bits of the label and destination codes out, so collisions are more
        /// likely.
        /// </summary>
        public override int GetHashCode()
        {
            var labelCode = Label != null ? Label.GetHashCode() : 0;
            var destinationCode = Destination != null ? Destination.GetHashCode() : 0;
            var formatCode = Format.GetHashCode();

            // Shift the combined code before adding in each further component's code
            var code = (((labelCode << 2) |
                       (destinationCode)) << 2) |
                       (formatCode);

            return code;
        }

        public override bool Equals(object obj)
        {
            if (obj is SimpleReportSchema)
            {
                SimpleReportSchema srs = (SimpleReportSchema)obj;
                // Two null labels count as equal, while null and non-null do not; the destination
                // check below follows the same rule.
                var equal = Label != null && srs.Label != null ? Label.Equals(srs.Label) : Label == srs.Label;
                equal = equal && (Destination != null && srs.Destination != null ?
                                      Destination.Equals(srs.Destination) : Destination == srs.Destination);
                // Format takes part in equality, so the same label and destination saved in two
                // formats are two different schemas.
                equal = equal && Format.Equals(srs.Format);
                return equal;
            }

            return false;
        }

        public bool isSimpleReportSchema()
        {
            return true;
        }
    }
}
