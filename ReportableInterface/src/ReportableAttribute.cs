using System.Collections.Generic;
using System.Reflection;

namespace ReportableInterface
{
    /// <summary>
    /// A reportable attribute together with the member it marks, the member's parameters (for
    /// filters and initializers) and, for a collection value, the keys of its columns.
    /// </summary>
    public class ReportableAttribute
    {
        private readonly object metaAttribute;
        private readonly MemberInfo metaProperty;
        private readonly List<ParameterInfo> parameters;
        private readonly List<string> collectionKeys = new List<string>();

        public ReportableAttribute(object metaAttribute, MemberInfo metaProperty, List<ParameterInfo> parameters = null)
        {
            this.metaAttribute = metaAttribute;
            this.metaProperty = metaProperty;
            this.parameters = parameters ?? new List<ParameterInfo>();
        }

        public object getMetaAttribute()
        {
            return metaAttribute;
        }

        public MemberInfo getMetaProperty()
        {
            return metaProperty;
        }

        public List<ParameterInfo> getParameters()
        {
            return parameters;
        }

        public List<string> getCollectionKeys()
        {
            return collectionKeys;
        }

        public void addCollectionKeys(string key)
        {
            collectionKeys.Add(key);
        }
    }
}
