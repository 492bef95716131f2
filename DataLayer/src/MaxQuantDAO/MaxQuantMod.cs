/*
 * Holds one string key, fixed at construction and readable only through the Key property.
 */
using System.Runtime.CompilerServices;

namespace DataLayer.MaxQuantDAO
{
    public class MaxQuantMod
    {
        private string key;

        public MaxQuantMod(string key)
        {
            // The key is stored without checks, so null or empty values pass through unchanged.
            this.key = key;
        }

        public string Key
        {
            get
            {
                return this.key;
            }
        }
    }
}
