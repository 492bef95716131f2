using System;
using Telerik.WinControls.UI;

namespace ModificationDesigner
{

    /// <summary>
    /// used to handle modification panel change events
    /// </summary>
    public delegate void ModificationDesignerPanelChangedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// specifically used when the modification is changed from within the NLorDynamicPanel 
    /// </summary>
    public delegate void ModificationDesignerPanelChangedNLorDPEventHandler(object sender, RadTreeViewCancelEventArgs e);

    /// <summary>
    /// Unlike the panel handlers above, this carries SelectionChangedEventArgs so listeners receive
    /// selection details rather than plain EventArgs.
    /// </summary>
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

}
