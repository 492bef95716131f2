/*
 * Declares two event delegate signatures: one for experiment changes and one for experiment lock
 * changes.
 */
namespace  Genesis.TransferObjects
{
	public delegate void ExperimentChangedEventHandler(object sender, ExperimentChangedEventArgs e);

	public delegate void ExperimentLockChangedHandler(object sender, ExperimentLockChangedEventArgs e);
}
