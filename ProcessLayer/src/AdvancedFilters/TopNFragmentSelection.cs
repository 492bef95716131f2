/*
 * Caps the fragment-ion rows of one report at the first Max rows, in the order they are given, and
 * drops them all when fewer than Min rows are present. Rows of other report types come back
 * unchanged. No sorting happens here, so which rows count as best depends entirely on the incoming
 * order. The filter is built active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReportableInterface;
using EnvironmentVariables;

namespace ProcessLayer.AdvancedFilters
{
    public class TopNFragmentSelection : IReportableProcess
    {
        Dictionary<int, string> enum2ReportableMap = new Dictionary<int, string>();
        int minFragments;
        int maxFragments;
        public TopNFragmentSelection(int Min = 6, int Max = 9)
        {
            this.minFragments = Min;
            this.maxFragments = Max;
            this.Active = true;
        }
        /// <summary>
        /// Replaces the empty map created with the field by the map the caller supplies.
        /// </summary>
        public void initialize(Dictionary<int, string> enum2ReportableMap)
        {
            this.enum2ReportableMap = enum2ReportableMap;
        }

        public List<Dictionary<object, object>[]> process(List<Dictionary<object, object>[]> rows, Type reportType)
        {
            List<Dictionary<object, object>[]> retValue = new List<Dictionary<object, object>[]>();
            // A null or non-fragment report type returns the input list itself.
            if (reportType == null || reportType != typeof(Genesis.TransferObjects.FragmentIon))
            {
                return rows;
            }
            // there are less than Min Fragments present then drop this PSM completely.
            if (rows.Count < this.minFragments)
            {
                // With the defaults Min 6 and Max 9, five rows give an empty list, while exactly
                // six rows pass through whole.
                return retValue;
            }

            int nFragments = 0;
            for(int i=0; i< rows.Count; ++i)
            {
                Dictionary<object,object>[] row = rows[i];
                // The counter stops at maxFragments, so twelve rows with Max 9 yield the first
                // nine; a Max of zero or less breaks at once and keeps nothing.
                if (nFragments >= maxFragments)
                {
                    break;
                }
                else // building the list
                {
                    retValue.Add(row);
                    nFragments++;
                }

            }
            return retValue;
        }


        public Type getProcessType()
        {
            return this.GetType();
        }

        public string getProcessId()
        {
            return "BestNFragments";
        }

        public string getProcessLabel()
        {
            return "Best N Filter";
        }

        public string getToolTip()
        {
            return "Keep best Max fragment ions based on response if possible. Remove the precursor if there are not more than Min fragment ions";
        }

        public SoftwareVersionType getVersion()
        {
            return SoftwareVersionType.INVALID_VERSION;
        }

        public bool Active { get; set; }

        public List<object> getParameters()
        {
            return new List<Object> { minFragments, maxFragments };
        }

        public ReportFormat getReportFormat()
        {
            return ReportFormat.OBJECTS;
        }

        public ReportValueType getReportValueType()
        {
            return ReportValueType.FLOATS;
        }
    }
}
