/*
 * Base for strategies that derive an instrument ID and a folder path. GeneratePath takes its path
 * from the overridable doGeneratePath, which registers the instrument with QCManager, then creates
 * the folder if it is missing.
 */
using System;
using System.IO;

using EnvironmentVariables;
using System.Threading;

namespace QualityControl.Utils
{
    public abstract class AQCFilePathStrategy
    {
        public abstract string GenerateInstrumentID(string serialNumber, string instrumentName);
        protected virtual String doGeneratePath(string instrumentID, string name, DateTime acqDatAll)
        {
            // Registration runs on every call, whether or not the folder already exists.
            QCManager.getInstance().addInstrument(instrumentID, name);
            String path = QCManager.getInstance().getInstrumentsPath() + "/" + instrumentID;
            String monthString = acqDatAll.ToString("MMMM yyyy");
            return path;
        }

        public String GeneratePath(string instrumentID, string name, DateTime acqDatAll)
        {
            var path = this.doGeneratePath(instrumentID, name, acqDatAll);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                Thread.Sleep(100);
            }
            return path;
         
        }

    }
}
