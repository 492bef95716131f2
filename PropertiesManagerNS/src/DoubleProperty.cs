/*
 * Holds a double setting with optional lower and upper bounds, written as
 * value¦name¦description¦version¦min¦max. A null bound is written as an empty field, and parse
 * turns an empty field back into null, so "2.5¦Gain¦¦None¦¦10" gives min null and max 10.
 */
using System;
using EnvironmentVariables;
namespace PropertiesManagerNS
{
    public class DoubleProperty : AProperty<double>
    {
        public Nullable<double> min = null;
        public Nullable<double> max = null;

        public DoubleProperty(double v, string name, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, Nullable<double> min = null, Nullable<double> max = null, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            this.min = min;
            this.max = max;
        }

        internal static DoubleProperty parse(string line)
        {
            try
            {
                string[] split = line.Split('¦');
                // parseVersion always returns a SoftwareVersionType, so the later cast back from
                // the nullable cannot fail.
                Nullable<SoftwareVersionType> version = parseVersion(split[3]);
                Nullable<double> min = string.IsNullOrEmpty(split[4]) ? (Nullable<double>)null : Util.SafeParse(split[4]);
                Nullable<double> max = string.IsNullOrEmpty(split[5]) ? (Nullable<double>)null : Util.SafeParse(split[5]);
                DoubleProperty p = new DoubleProperty(Util.SafeParse(split[0]), split[1],
                    string.IsNullOrEmpty(split[2]) ? null : split[2], (SoftwareVersionType)version, min, max, null);
                return p;
            }
            catch (Exception)
            {
                // Fewer than six fields, or any exception while parsing, returns null.
                return null;
            }
        }

        public override string ToString()
        {
            return value + "¦" + name + "¦" + description + "¦" + version + "¦" + min + "¦" + max;
        }

        /// <summary>
        /// Only the bounds are taken from the incoming property; the current value is kept.
        /// </summary>
        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is DoubleProperty)
            {
                this.min = ((DoubleProperty)newProp).min;
                this.max = ((DoubleProperty)newProp).max;
            }
        }
    }
}
