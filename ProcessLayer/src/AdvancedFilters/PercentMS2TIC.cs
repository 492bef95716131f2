/*
 * Trims the fragment-ion rows of one report to the leading rows whose summed relative intensities
 * first reach a minimum percentage, and empties the list when the total never gets there. Rows of
 * any other report type pass through untouched. When the upper threshold is set below the minimum,
 * a second pass over the same input cuts the kept rows back to where the upper threshold is
 * reached. The filter is built inactive, and with the defaults both thresholds are 80, so the
 * second pass does not run.
 */
using System;
using System.Collections.Generic;
using ReportableInterface;
using EnvironmentVariables;

namespace ProcessLayer.AdvancedFilters
{
    public class PercentMS2Tic : IReportableProcess
    {
        double minPercentMS2Tic;
        double upperThreshold;
        public PercentMS2Tic(double minPercent = 80, double upperThreshold = 80)
        {
            this.minPercentMS2Tic = minPercent;
            this.upperThreshold = upperThreshold;
            this.Active = false;
        }

        public List<Dictionary<object, object>[]> process(List<Dictionary<object, object>[]> rows, Type reportType)
        {
            List<Dictionary<object, object>[]> retValue = new List<Dictionary<object, object>[]>();
            // Only FragmentIon reports are filtered; a null or other type returns the input list
            // itself, not a copy.
            if (reportType == null || reportType != typeof(Genesis.TransferObjects.FragmentIon))
            {
                return rows;
            }
            // Running total of FI.SumRelativeIntensity over the rows kept so far, in the order the
            // rows arrive.
            double sumRelIntensity = 0;
            foreach (Dictionary<object, object>[] row in rows)
            {
                Dictionary<object, object> fragment = row[(int)ReportFields.Fragment];

                // The check comes before the row is added, so the row that pushes the total past
                // the minimum is kept: with minimum 80 and values 50, 40, 10, the first two rows
                // are kept (total 90) and the loop stops at the third.
                if (sumRelIntensity >= this.minPercentMS2Tic)
                {
                    break;
                }
                else // building the list
                {
                    object fragSumRelIntensityObj;
                    if (fragment.TryGetValue("FI.SumRelativeIntensity", out fragSumRelIntensityObj))
                    {
                        // The stored value must be a boxed float or the unboxing throws
                        // InvalidCastException; rows without the key neither count toward the
                        // total nor get kept.
                        float fragSumRelIntensity = (float)fragSumRelIntensityObj;
                        sumRelIntensity += fragSumRelIntensity;
                        retValue.Add(row);
                    }
                }
            }
            // Even every row with an intensity falls short of the minimum, so nothing is returned.
            if (sumRelIntensity < this.minPercentMS2Tic)
            {
                retValue.Clear();
            }
            else if (this.upperThreshold < this.minPercentMS2Tic)
            {
                // Second pass with the lower cutoff: for values 50, 20, 30, minimum 80 and upper
                // threshold 60, the first pass kept all three (total 100), while this pass keeps
                // only the first two (total 70).
                retValue.Clear();
                sumRelIntensity = 0;
                foreach (Dictionary<object, object>[] row in rows)
                {
                    Dictionary<object, object> fragment = row[(int)ReportFields.Fragment];

                    if (sumRelIntensity >= this.upperThreshold)
                    {
                        break;
                    }
                    else // building the list
                    {
                        object fragSumRelIntensityObj;
                        if (fragment.TryGetValue("FI.SumRelativeIntensity", out fragSumRelIntensityObj))
                        {
                            float fragSumRelIntensity = (float)fragSumRelIntensityObj;
                            sumRelIntensity += fragSumRelIntensity;
                            retValue.Add(row);
                        }
                    }
                }
            }
            return retValue;
        }

        public void initialize(Dictionary<int, string> enum2reportableMap)
        {
        }


        public Type getProcessType()
        {
            return this.GetType();
        }

        public string getProcessId()
        {
            return "PercentMS2Tic";
        }

        public string getProcessLabel()
        {
            return "Percent MS2 TIC";
        }

        public List<object> getParameters()
        {
            return new List<Object> { minPercentMS2Tic, upperThreshold };
        }

        public bool Active { get; set; }

        public string getToolTip()
        {
            return "Percentage of identified MS2 Spectra";
        }

        public SoftwareVersionType getVersion()
        {
            return SoftwareVersionType.AGENT_V8;
        }

        public ReportFormat getReportFormat()
        {
            return ReportFormat.OBJECTS;
        }

        public ReportValueType getReportValueType()
        {
            return ReportValueType.STRINGS;
        }
    }
}
