/*
 * Spectrum data modes; the default value 0 is Centroid, not Unknown.
 */
namespace EnvironmentVariables
{
    public enum ScanMode { Centroid, Profile, Unknown }
}
