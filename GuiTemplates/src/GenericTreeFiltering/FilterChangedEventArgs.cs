/*
 * Event data for FilterChanged; it carries no values beyond EventArgs.
 */
using System;

namespace GuiTemplates.GenericTreeFiltering
{
    public class FilterChangedEventArgs: EventArgs
    {

    }
}
