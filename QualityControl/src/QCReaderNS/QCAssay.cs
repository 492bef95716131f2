/*
 * Holds one assay's values by enum key, each stored as a float, a float array or the raw string,
 * and exposes them with the assay's id.
 */
namespace QualityControl.QCReaderNS
{
    using System;
    using System.Collections.Generic;

    public class QCAssay
    {
        private string mid;
        private Dictionary<Enum, object> values = new Dictionary<Enum, object>();

        public QCAssay(string mid)
        {
            this.mid = mid;
        }

        /// <summary>
        /// When tryParseValue returns several numbers the array is stored, one number is stored as
        /// a float, null keeps the raw string, and an empty array stores nothing. A repeated key
        /// overwrites the earlier value.
        /// </summary>
        public void AddValue(Enum key, string value)
        {
            float[] vals = QCReader.tryParseValue(value);
            if (vals != null)
            {
                if (vals.Length > 1)
                {
                    values[key] = vals;
                }
                else if (vals.Length == 1)
                {
                    values[key] = vals[0];
                }
            }
            else
            {
                values[key] = value;
            }
        }

        public Dictionary<Enum, object> Values
        {
            get
            {
                return values;
            }
        }

        public string MId
        {
            get
            {
                return mid;
            }
        }
    }
}
