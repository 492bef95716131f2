using System;
using System.Collections.Generic;

namespace ChartLib.Elements
{
    /// <summary>
    /// A chart whose menu settings ChartSettingsManager stores and loads under the chart's key.
    /// </summary>
    public interface IStoreableChart
    {
        Dictionary<String, bool> getChartSettings();

        string getChartKey();

        void loadChartSettings(Dictionary<String, bool> settings);
    }
}
