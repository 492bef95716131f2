/*
 * Builds the ID from serial number and instrument name, each stripped to ASCII letters and digits,
 * joined by an underscore.
 */
using System;

namespace QualityControl.Utils
{
    public class SpectronautFilePathStrategy : AQCFilePathStrategy
    {
        public override String GenerateInstrumentID(String serialNumber, string instrumentName)
        {
            var key = checkString(serialNumber) + "_" + checkString(instrumentName);
            return key;
        }

        /// <summary>
        /// Example: "Q-Exactive HF" becomes "QExactiveHF". Accented letters are dropped as well,
        /// empty input gives an empty string, and null input throws when enumerated.
        /// </summary>
        private static string checkString(String s)
        {
            var outString = "";
            foreach (var c in s)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    outString += c;
                }
            }
            return outString;
        }

    }
}
