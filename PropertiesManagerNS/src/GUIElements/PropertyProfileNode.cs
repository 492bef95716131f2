using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    /// <summary>
    /// Root node of the group tree, named after the profile; the groups are its children.
    /// </summary>
    public class PropertyProfileNode : RadTreeNode
    {
        public PropertyProfileNode(AbstractPropertiesProfile profile)
        {
            Text = profile.getName();
        }
    }
}
