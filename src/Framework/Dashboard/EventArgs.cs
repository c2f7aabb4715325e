using System.Collections.Generic;

namespace PELDEBEX.Client.Framework.Dashboard.EventArgs;

/// <summary>The module names of the gadgets to add to the dashboard.</summary>
public class AddGadgetsEventArgs : System.EventArgs
{
    public AddGadgetsEventArgs(List<string> names)
    {
        Names = names;
    }

    public List<string> Names { get; }
}

public class SwitchEditModeEventArgs : System.EventArgs
{
    public SwitchEditModeEventArgs(bool isEdit)
    {
        IsEdit = isEdit;
    }

    public bool IsEdit { get; }
}
