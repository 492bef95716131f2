using Telerik.WinControls.UI;

namespace ReportManager.GUIElements
{
    /// <summary>
    /// The element of a WHERE_IN parameter node in the row filter tree; its content lists the
    /// chosen strings.
    /// </summary>
    public class CustomParameterNodeElement : TreeNodeElement
    {
        protected override TreeNodeContentElement CreateContentElement()
        {
            return new CustomContentElement();
        }
    }
}
