/*
 * Delegate type for handlers receiving a sender and RefreshRequestedEventArgs.
 */
namespace SearchEngine_GUI.Plots
{
    public delegate void RefreshRequestedEventHandler(object sender, RefreshRequestedEventArgs e);
}
