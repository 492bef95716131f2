using System;
using System.Drawing;

namespace ReportManager
{
    /// <summary>
    /// The report manager's icons, looked up by resource name in ReportManager's resources.
    /// </summary>
    class IconHandler
    {
        public static readonly String LOCK_16_ICO_KEY = "LOCK_16_ICO";

        /// <summary>
        /// The named resource must be stored as an Icon, otherwise the cast throws.
        /// </summary>
        public static Icon getIconFromResource(String name)
        {
            return (Icon)ReportManager.Properties.Resources.ResourceManager.GetObject(name);
        }
    }
}
