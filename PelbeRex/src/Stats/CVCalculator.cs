/*
 * Declares an empty class with no members.
 */
namespace PelbeRex.Stats
{
    class CVCalculator {
    }
}
