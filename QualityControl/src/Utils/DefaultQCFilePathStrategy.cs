/*
 * Registers the instrument with the shared QCManager, then returns its path, which is the
 * manager's instruments path followed by "/" and the instrument ID.
 */
using System;

namespace QualityControl.Utils
{
    public class DefaultQCFilePathStrategy : AQCFilePathStrategy
    {
        protected override string doGeneratePath(string instrumentID, string name, DateTime acqDatAll)
        {
            QCManager.getInstance().addInstrument(instrumentID, name);
            String strPath = QCManager.getInstance().getInstrumentsPath() + "/" + instrumentID;
            acqDatAll.ToString("MMMM yyyy");

            return strPath;
        }


    }
}
