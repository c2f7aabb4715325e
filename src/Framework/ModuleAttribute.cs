using System;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Framework.Attributes;

/// <summary>
/// Names a module; a gadget module also gives the title, description and image that the Add
/// Gadgets dialog and the gadget frame show. Title and description are language keys.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class ModuleAttribute : Attribute
{
    public ModuleAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }

    /// <summary>Without it, CreateModule hands back the live instance while there is one.</summary>
    public bool AllowMultipleInstances { get; set; }

    public string GadgetTitle { get; set; }

    public string GadgetDescription { get; set; }

    /// <summary>Name of the embedded image beside ControlIconList.</summary>
    public string GadgetImage { get; set; }

    public ItemType ItemType { get; set; }
}
