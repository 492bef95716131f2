/*
 * Exception carrying a message, optionally with an inner exception, for a failed fragmentation.
 */
using System;

namespace FragLib.Fragments
{
    public class FragmentationFailException : Exception
    {
        public FragmentationFailException(string p) : base(p)
        {
        }

        public FragmentationFailException(string p, Exception e) : base(p, e)
        {
        }
    }
}
