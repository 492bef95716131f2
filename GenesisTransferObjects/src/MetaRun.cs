/*
 * Holds instrument, acquisition and volume details of a run, all as plain strings with no parsing
 * or checks.
 */
namespace Genesis.TransferObjects
{
    public class MetaRun
    {
        public MetaRun()
        {
        }

        public string InstrumentName { get; set; }

        public string HardwareVersion { get; set; }

        public string InstrumentSerialNumber { get; set; }

        public string SampleVolume { get; set; }

        public string AcquisitionDate { get; set; }

        public string InstrumentModel { get; set; }

        public string SoftwareVersion { get; set; }

        public string InjectionVolume { get; set; }

        public string InstrumentResolution { get; set; }
    }
}
