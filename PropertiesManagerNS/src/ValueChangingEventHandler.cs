/*
 * Handles a property's pending change; setting Cancel keeps the old value.
 */
namespace PropertiesManagerNS
{
    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);
}
