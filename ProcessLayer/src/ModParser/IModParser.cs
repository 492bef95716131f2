/*
 * Contract that parses a string into lists of modification strings keyed by integer.
 */
using System.Collections.Generic;

namespace ProcessLayer.ModParser
{
    public interface IModParser
    {
        void parse(string s);
        Dictionary<int, List<string>> getParsedModifications();
    }
}
