using QualityControl.Enums;
using System;

namespace QualityControl.GUI.PlotElements.PlotFilter
{
    /**
     * Abstract class defining the filter interface. Generic type T is the type of the input to the filter function.
     * 
     * */
    public abstract class IPlotFilter<T>
    {
        //intended to be called to see if data matches filtering 
        public abstract bool filter(T value);
    }


    /**
     * Filter qc assay values with given key qcValue, using an FilterOption and a float threshold.
     * */
    public class PlotQcAssayValueFilter : IPlotFilter<float>
    {
        //seperator for serialization
        private static readonly string SEPERATOR = "[PLOTVALUESEP]";

        public readonly Enum qcValue;
        private FilterOption filterOption;
        private float threshold;

        private PlotQcAssayValueFilter()
        {
        }

        public PlotQcAssayValueFilter(Enum qcValue, FilterOption filterOption, float threshold)
        {
            this.qcValue = qcValue;
            this.filterOption = filterOption;
            this.threshold = threshold;
        }


        public override bool filter(float value)
        {
            if (filterOption == FilterOption.EQU)
            {
                // Exact float equality, so values that differ by rounding do not match.
                return value.Equals(threshold);
            }
            else if (filterOption == FilterOption.GREATER_THAN)
            {
                return value > threshold;
            }
            else if (filterOption == FilterOption.LESS_THAN)
            {
                return value < threshold;
            }
            else if (filterOption == FilterOption.GREATER_THAN_OR_EQ)
            {
                return value >= threshold;
            }
            else if (filterOption == FilterOption.LESS_THAN_OR_EQ)
            {
                return value <= threshold;
            }
            // An unrecognised option rejects every value.
            return false;
        }

        public string ToParsableString()
        {
            string stringValue = qcValue.ToString();
            stringValue += SEPERATOR + ((int)filterOption).ToString();
            // Threshold uses the current culture's number format, and Parse reads it the same way.
            stringValue += SEPERATOR + threshold.ToString();
            return stringValue;
        }

        public static PlotQcAssayValueFilter Parse(string s)
        {
            //fix delimta to be a char
            char fixed_delimta = (char)29;
            s = s.Replace(SEPERATOR, fixed_delimta + "");
            string[] split = s.Split(fixed_delimta);
            if (split.Length >= 3)
            {
                Enum value = QCManager.getInstance().parseEnum(split[0]);
                FilterOption option = (FilterOption)int.Parse(split[1]);
                float threshold = float.Parse(split[2]);
                return new PlotQcAssayValueFilter(value, option, threshold);
            }
            // Fewer than three fields yields null instead of a filter.
            return null;
        }
    }
}
