using System.Reflection;

namespace ReportableInterface
{
    /// <summary>
    /// A reportable value with the method or field it is read from, looked up once per class so
    /// that the pivot export reads many rows quickly.
    /// </summary>
    public class DataSignature
    {
        public readonly MethodInfo methodInfo;
        public readonly FieldInfo fieldInfo;
        public readonly bool cached;

        public DataSignature(IReportableValue reportAttribute, MethodInfo methodInfo, FieldInfo fieldInfo, bool cached)
        {
            this.ReportAttribute = reportAttribute;
            this.methodInfo = methodInfo;
            this.fieldInfo = fieldInfo;
            this.cached = cached;
        }

        public IReportableValue ReportAttribute { get; private set; }
    }
}
