using System.Collections.Generic;

namespace PELDEBEX.Client.Framework;

/// <summary>Carries an action to the live modules of a name that registered a handler for it.</summary>
public static class Actions
{
    private static readonly List<BaseUserControl> modules = new();

    internal static void Register(BaseUserControl module)
    {
        if (!modules.Contains(module)) modules.Add(module);
    }

    internal static void Unregister(BaseUserControl module) => modules.Remove(module);

    public static System.EventArgs PerformAction(string moduleName, string key, object sender, System.EventArgs e)
    {
        System.EventArgs result = null;
        foreach (BaseUserControl module in modules.ToArray())
        {
            if (module.ModuleInfo?.Name == moduleName) result = module.Perform(key, sender, e) ?? result;
        }

        return result;
    }
}

/// <summary>The keys of the actions that the dashboard registers.</summary>
public static class DashboardActionDefs
{
    public const string AddGadgetDefID = "Dashboard.SupportedKeys.AddGadgets";

    public const string SwitchEditModeDefID = "Dashboard.SupportedKeys.SwitchEditMode";
}
