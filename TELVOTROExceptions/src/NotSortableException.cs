using System;

namespace TELVOTROExceptions
{
    /// <summary>
    /// Thrown when values have to be sorted but their type has no ordering.
    /// </summary>
    public class NotSortableException : Exception
    {
        public NotSortableException(string message)
            : base(message)
        {
        }
    }
}
