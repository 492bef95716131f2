/*
 * Declares an empty internal class that has no members or behavior.
 */
using System.Diagnostics.CodeAnalysis;
using Genesis.TransferObjects;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    internal class ProtQValueGenerator
    {
    }
}
