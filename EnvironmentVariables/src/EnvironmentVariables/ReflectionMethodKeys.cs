/*
 * Named reflection targets; the default value 0 is the first key, not NONE.
 */
namespace EnvironmentVariables
{
    public enum ReflectionMethodKeys
    {
        ANALYSISPROPERTIES_GETPEPTIDEGROUPING, PROTEIN_MULTIGROUP_PARSING, NONE
    }
}
