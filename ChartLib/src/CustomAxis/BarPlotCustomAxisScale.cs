/*
 * Axis labeler that replaces chosen tick values with stored text. The given map is copied entry by
 * entry at construction, so later changes to the caller's dictionary are not seen.
 */
using System;
using System.Collections.Generic;

namespace ChartLib.CustomAxis
{
    public class BarPlotCustomAxisScale : ICustomAxisScale
    {
        private Dictionary<double, String> axisLabelMap = new Dictionary<double, string>();
        public BarPlotCustomAxisScale(Dictionary<double,String> map)
        {
            foreach(KeyValuePair<double, String> kv in map)
            {
                axisLabelMap[kv.Key] = kv.Value;
            }
        }

        public string getScaleValue(double originalValue)
        {
            String l = null;
            // Lookup needs an exact double match: a key of 2.0 labels 2.0 but not 2.0000001, which
            // falls back to the number's default text.
            if (!axisLabelMap.TryGetValue(originalValue, out l))
            {
                return originalValue.ToString() ;
            }
            return l;
            
        }
    }
}
