/*
 * Builds the ID from serial number, an underscore and the instrument name after
 * FileUtil.toFolderNameString, keeping the base path without method or month folders.
 */
using System;
using EnvironmentVariables;

namespace QualityControl.Utils
{
    public class SpectroDiveFilePathStrategy : AQCFilePathStrategy
    {
        public override String GenerateInstrumentID(String serialNumber, string instrumentName)
        {
            instrumentName = FileUtil.toFolderNameString(instrumentName, false);
            var key = serialNumber + "_" + instrumentName;
            return key;
        }
    }
}
