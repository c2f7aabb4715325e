namespace PELDEBEX.Client.Icon;

/// <summary>Marks the assembly that holds the embedded images (PELDEBEX.Client.Icon.*.png).</summary>
public static class ControlIconList
{
}
