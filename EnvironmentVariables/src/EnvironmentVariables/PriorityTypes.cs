/*
 * Process priority choices with display names, valued as the Win32 priority-class constants of the
 * same names. The values are flags, not ranks: for example, IDLE (0x40) is numerically above
 * NORMAL (0x20).
 */
namespace EnvironmentVariables
{
   public enum PriorityTypes
    {
        [EnumPropertyDisplayName("Above normal", "")]  ABOVE_NORMAL_PRIORITY_CLASS = 0x00008000,
        [EnumPropertyDisplayName("Below normal", "")]  BELOW_NORMAL_PRIORITY_CLASS = 0x00004000,
        [EnumPropertyDisplayName("High", "")]  HIGH_PRIORITY_CLASS = 0x00000080,
        [EnumPropertyDisplayName("Idle", "")]  IDLE_PRIORITY_CLASS = 0x00000040,
        [EnumPropertyDisplayName("Normal", "")]  NORMAL_PRIORITY_CLASS = 0x00000020,
        /// <summary>
        /// These two mark entering and leaving background mode rather than a priority level.
        /// </summary>
        [EnumPropertyDisplayName("Background Begin", "")]  PROCESS_MODE_BACKGROUND_BEGIN = 0x00100000,
        [EnumPropertyDisplayName("Background End", "")]  PROCESS_MODE_BACKGROUND_END = 0x00200000,
        [EnumPropertyDisplayName("Realtime", "")]  REALTIME_PRIORITY_CLASS = 0x00000100
    }
}
