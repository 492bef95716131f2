using System.Collections.Generic;

namespace ChartLib
{
    public static class ListExtensions
    {
        /// <summary>
        /// AddRange that takes a null range as empty.
        /// </summary>
        public static void SaveAddRange<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null)
            {
                list.AddRange(items);
            }
        }
    }
}
