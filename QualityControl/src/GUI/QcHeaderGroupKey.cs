using QualityControl.Enums;

namespace QualityControl.GUI
{
    /// <summary>
    /// The key of plots shown on a category node itself.
    /// </summary>
    public class QcHeaderGroupKey : QcXmlKeyValuePair
    {
        public QcHeaderGroupKey(QCCategory category, string toolTip = null) : base("[Header]", toolTip)
        {
            QCCategory = category;
        }

        public QCCategory QCCategory { get; private set; }
    }
}
