/*
 * Joins serial number and instrument name with no separator or filtering, e.g. "SN1" and "Lab"
 * give "SN1Lab".
 */
using System;

namespace QualityControl.Utils
{
    public class SearchEngineFilePathStrategy : AQCFilePathStrategy
    {

        public override String GenerateInstrumentID(String serialNumber, string instrumentName)
        {
            return serialNumber+instrumentName;
        }
    }
}
