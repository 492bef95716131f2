/*
 * Delegate signature for handlers notified when a selection changes.
 */
namespace PropertiesManagerNS.GUIElements
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
