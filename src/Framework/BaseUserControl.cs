using System.Collections.Generic;
using System.Windows.Forms;

namespace PELDEBEX.Client.Framework;

/// <summary>A handler of an action: the sender, the module that registered it, the arguments.</summary>
public delegate System.EventArgs ActionHandler(object sender, object target, System.EventArgs e);

/// <summary>A module shown as a control; the actions it registers reach it through Actions.</summary>
public class BaseUserControl : UserControl, IModule
{
    private readonly Dictionary<string, KeyValuePair<ActionHandler, bool>> supportedActions = new();

    public ModuleInfo ModuleInfo => ModuleInfoCollection.InstanceOf().Of(this);

    public virtual void RegisterHandlers()
    {
        Actions.Register(this);
    }

    /// <summary>With invokeLater, the action is queued on the control's thread instead of run at once.</summary>
    protected void AddSupportedAction(string key, ActionHandler handler, bool invokeLater)
    {
        supportedActions[key] = new KeyValuePair<ActionHandler, bool>(handler, invokeLater);
    }

    internal System.EventArgs Perform(string key, object sender, System.EventArgs e)
    {
        if (!supportedActions.TryGetValue(key, out var action)) return null;
        if (!action.Value) return action.Key(sender, this, e);

        BeginInvoke(action.Key, sender, this, e);
        return null;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) Actions.Unregister(this);
        base.Dispose(disposing);
    }
}

/// <summary>A module shown as a window.</summary>
public class BaseForm : Form, IModule
{
    public ModuleInfo ModuleInfo => ModuleInfoCollection.InstanceOf().Of(this);
}
