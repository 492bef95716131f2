/*
 * Exposes one shared read-only string constant with the value UseForCalibration.
 */
namespace KitFilePackageManagement
{
    public static class CalibrationLibraryExtension
    {
        public static readonly string USE_FOR_CALIBRATION = "UseForCalibration";
    }
}
