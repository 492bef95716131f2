/*
 * Exception for an invalid amino acid; Fragmentation rewraps it with the whole peptide text in the
 * message.
 */
using System;

namespace FragLib
{
    public class InvalidAminoAcidException : System.Exception
    {
        public InvalidAminoAcidException(string message) : base(message)
        {
        }

        public InvalidAminoAcidException(string message, Exception exception) : base(message, exception)
        { }
    }
}
