/*
 * Handles notice that a property was set or its change cancelled.
 */
namespace PropertiesManagerNS
{
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
}
