/*
 * Declares the event-handler signature taking a sender and InstrumentFolderCreatedArgs.
 */
using System;
using ProteomicsTools.Data;

namespace QualityControl
{
    public delegate void InstrumentFolderCreatedHandler(Object sender, InstrumentFolderCreatedArgs e);
}
