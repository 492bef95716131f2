namespace ChartLib.Elements
{
    /// <summary>
    /// Which edges of a SelectionPanel selection the user drags: the left and right edges
    /// (X_Axis) or the bottom and top edges (Y_Axis).
    /// </summary>
    public enum AdjustmentMode
    {
        X_Axis,
        Y_Axis
    }
}
