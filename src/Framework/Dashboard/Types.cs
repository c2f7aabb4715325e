namespace PELDEBEX.Client.Framework.Dashboard.Types;

public delegate void HeightChangedEventHandler(object sender, int height);

public delegate void ConfigChangedEventHandler(object sender, string config);

/// <summary>
/// A gadget: a control module that the dashboard hosts in a frame. Its config is a string that
/// the dashboard saves with the layout and hands back through LoadConfig at the next start.
/// </summary>
public abstract class IGadgetControl : BaseUserControl
{
    public event ConfigChangedEventHandler ConfigChanged;

    public event HeightChangedEventHandler HeightChanged;

    public abstract bool IsEditMode { get; set; }

    public abstract void LoadConfig(string config);

    /// <summary>Opens the gadget's own config; a second call while it is open changes nothing.</summary>
    public abstract void OpenConfig();

    /// <summary>Tells the gadget that the user removed it from the board.</summary>
    public abstract void Deleted();

    protected void OnConfigChanged(string config) => ConfigChanged?.Invoke(this, config);

    protected void OnHeightChanged(int height) => HeightChanged?.Invoke(this, height);
}
