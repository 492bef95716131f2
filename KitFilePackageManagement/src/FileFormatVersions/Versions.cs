/*
 * Lists the kit file format versions from oldest to newest. Code compares them with <, so
 * declaration order decides which files count as older.
 */
namespace KitFilePackageManagement.FileFormatVersions
{
    public enum Versions
    {
        VKV1,
        VKV2,
        VKV3,
        VKV4_Zipped_FASTA,
        VKV5_ManagedFASTA,
        VKV6_DigestOptions,
        VKV7_GeneAnnotation,
        VKV8_ExtensiveMeta
    }
}
