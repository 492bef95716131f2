/*
 * Defines the exception raised when a modified peptide identifier or its modification formula
 * cannot be parsed.
 */
using System;

namespace FragLib
{
    public class InvalidCmidParseException : Exception
    {
        public InvalidCmidParseException(string message)
            : base(message)
        {
        }

        public InvalidCmidParseException(string message, Exception exception)
            : base(message, exception)
        {
        }
    }
}
