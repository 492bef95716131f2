using System;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Marks a property field of a profile for the settings page: the field is shown in the group
    /// named collectionName, and groups are sorted and told apart by their grouping key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CollectionProperty : Attribute
    {
        private string collectionName;
        private string groupingKey;
        private bool showSubCollections;

        /// <summary>
        /// Without a grouping key the collection name is the key, e.g. [CollectionProperty("iRT
        /// Calibration")] groups under "iRT Calibration".
        /// </summary>
        /// <param name="showSubCollections">whether the settings of a chosen object are shown
        /// beneath the property</param>
        public CollectionProperty(string collectionName, string groupingKey = null, bool showSubCollections = false)
        {
            this.collectionName = collectionName;
            this.groupingKey = string.IsNullOrEmpty(groupingKey) ? collectionName : groupingKey;
            this.showSubCollections = showSubCollections;
        }

        public string getCollectionName()
        {
            return collectionName;
        }

        public string getGroupingKey()
        {
            return groupingKey;
        }

        public bool ShowSubCollections
        {
            get { return showSubCollections; }
        }
    }
}
