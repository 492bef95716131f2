/*
 * Three-valued flag; the default value 0 is FALSE, not UNKNOWN.
 */
using EnvironmentVariables;

namespace System
{
    public enum TriStateBool { [EnumPropertyDisplayName("False", "")] FALSE = 0, [EnumPropertyDisplayName("True", "")]TRUE = 1, [EnumPropertyDisplayName("Unknown", "")]UNKNOWN = 2 }
}
