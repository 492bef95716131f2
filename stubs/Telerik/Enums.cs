// Stand-in for Telerik UI for WinForms, written from the project's callers: the enumerations they
// name, mapped onto System.Windows.Forms settings by the controls of this folder.
namespace Telerik.WinControls
{
    /// <summary>
    /// Holds only Visible and Collapsed, while Telerik's ElementVisibility also has Hidden, which
    /// keeps an element's space without drawing it.
    /// </summary>
    public enum ElementVisibility
    {
        Visible,
        Collapsed
    }

    public enum BorderBoxStyle
    {
        SingleBorder,
        FourBorders
    }

    public enum GradientStyles
    {
        Solid
    }

    public enum RadMessageIcon
    {
        Info,
        Question,
        Exclamation,
        Error
    }

    public enum RadDropDownStyle
    {
        DropDown,
        DropDownList
    }

    public enum RadServiceState
    {
        Stopped,
        Working
    }
}

namespace Telerik.WinControls.Enumerations
{
    public enum ToggleState
    {
        Off,
        On,
        Indeterminate
    }

    public enum SortStyle
    {
        None
    }
}

namespace Telerik.WinControls.Layouts
{
    /// <summary>
    /// Only Left and Right exist in this stub, while Telerik's Dock also offers Top, Bottom and
    /// Fill.
    /// </summary>
    public enum Dock
    {
        Left,
        Right
    }
}

namespace Telerik.WinControls.Data
{
    public enum FilterOperator
    {
        None,
        IsLike,
        IsNotLike,
        IsEqualTo,
        IsLessThan,
        IsLessThanOrEqualTo,
        IsGreaterThan,
        IsGreaterThanOrEqualTo,
        StartsWith,
        EndsWith,
        Contains,
        NotContains,
        IsNull,
        IsNotNull,
        IsContainedIn
    }

    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Move,
        Reset
    }
}

namespace Telerik.WinControls.UI
{
    public enum CheckType
    {
        None,
        CheckBox,
        RadioButton
    }

    public enum CheckedMode
    {
        NotifyParentIfNeeded
    }

    public enum DropPosition
    {
        AfterNode
    }

    public enum RadTreeViewAction
    {
        Unknown,
        ByKeyboard,
        ByMouse
    }

    public enum StripViewButtons
    {
        None,
        Scroll,
        All
    }

    public enum StripViewAlignment
    {
        Top,
        Bottom
    }

    public enum StripViewNewItemVisibility
    {
        Hidden,
        End
    }

    public enum PageViewItemDragMode
    {
        Preview
    }

    public enum GridViewSelectionMode
    {
        CellSelect,
        FullRowSelect
    }

    public enum BestFitColumnMode
    {
        DisplayedCells,
        DisplayedDataCells
    }

    public enum GridViewAutoSizeColumnsMode
    {
        None,
        Fill
    }

    public enum DropDownButtonArrowPosition
    {
        Right,
        Left
    }
}

namespace Telerik.WinControls.UI.Docking
{
    public enum SplitPanelSizeMode
    {
        Relative,
        Absolute,
        Fill
    }

    public enum DockState
    {
        Docked
    }
}
