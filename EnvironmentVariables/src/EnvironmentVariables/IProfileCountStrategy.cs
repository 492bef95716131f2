/*
 * Contract for counting strategies: add parent and precursor ids with an identified flag, mark
 * runs finished, then read three counts.
 */
using System.Collections.Generic;

namespace EnvironmentVariables
{
    public interface IProfileCountStrategy
    {
        void AddRange(IEnumerable<string> parentIds, string precursorId, bool identified);
        void Add(string parentId, string precursorId, bool identified);
        void finishedRun(bool first);
        int SparseCount { get; }
        int FullCount { get; }
        int AllCount { get; }
        void Clear();
    }
}
