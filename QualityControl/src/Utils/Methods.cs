/*
 * Enumerates the method kinds with numbered values: DIA 0, MRM 1, DDA 2, UNKNOWN 3.
 */
namespace QualityControl.Utils
{
    public enum Methods { DIA = 0, MRM, DDA, UNKNOWN}
}
