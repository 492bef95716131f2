/*
 * Builds IDs as the serial number, an underscore and the instrument name after
 * FileUtil.toFolderNameString, and paths with method and month folders below the instrument
 * folder.
 */
using System;
using ProteomicsTools.Data;
using EnvironmentVariables;

namespace QualityControl.Utils
{
    public class QCMonitorFilePathStrategy : AQCFilePathStrategy
    {

        private MethodType method;

        public QCMonitorFilePathStrategy(MethodType method)
        {
            this.method = method;
        }
        public override String GenerateInstrumentID(String serialNumber, string instrumentName)
        {
            instrumentName = FileUtil.toFolderNameString(instrumentName, false);
            var key = serialNumber + "_" + instrumentName;
            return key;
        }
        protected override String doGeneratePath(string instrumentID, string name, DateTime acqDatAll)
        {
            QCManager.getInstance().addInstrument(instrumentID, name);
            String path = QCManager.getInstance().getInstrumentsPath();


            String monthString = acqDatAll.ToString("MMMM yyyy");
            // Example: instruments path /qc and ID 123_X give /qc/123_X/, then the method's
            // ToString text, then a month folder. "MMMM yyyy" yields the full month name, a space
            // and the year, in the current culture, so the folder name changes with culture.
            path += "/" + instrumentID + "/" + method + "/" + monthString;

            return path;
        }


    }
}
