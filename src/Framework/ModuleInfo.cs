/*
 * Builds the registry of the program's modules once, by scanning this assembly for non-abstract
 * classes that carry ModuleAttribute directly, and wraps each in a ModuleInfo. Lookups go by name
 * through the indexer, or by a live object's exact runtime type through Of, which is how
 * BaseUserControl and BaseForm find their own entry. CreateModule builds instances through
 * Activator, so each module type needs a public parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Framework;

/// <summary>A module of the program: what its ModuleAttribute says, and how to create it.</summary>
public sealed class ModuleInfo
{
    public static readonly ModuleInfo Empty = new ModuleInfo(null, new ModuleAttribute("Empty"));

    private readonly ModuleAttribute attribute;
    private IModule instance;

    public ModuleInfo(Type type, ModuleAttribute attribute)
    {
        Type = type;
        this.attribute = attribute;
    }

    internal Type Type { get; }

    public string Name => attribute.Name;

    public string GadgetTitle => attribute.GadgetTitle;

    public string GadgetDescription => attribute.GadgetDescription;

    public string GadgetImage => attribute.GadgetImage;

    public ItemType ItemType => attribute.ItemType;

    public IModule CreateModule()
    {
        // A single-instance module hands back its last instance while that instance is a control
        // that is not disposed. After disposal, or for a non-control, a new one is made. With
        // AllowMultipleInstances, every call makes a new one.
        if (!attribute.AllowMultipleInstances && instance is System.Windows.Forms.Control { IsDisposed: false })
            return instance;

        return instance = (IModule)Activator.CreateInstance(Type);
    }
}

/// <summary>Every module of the program, found by its ModuleAttribute.</summary>
public sealed class ModuleInfoCollection : List<ModuleInfo>
{
    private static ModuleInfoCollection instance;

    public static ModuleInfoCollection InstanceOf()
    {
        if (instance != null) return instance;

        instance = new ModuleInfoCollection();
        foreach (Type type in typeof(ModuleInfoCollection).Assembly.GetTypes())
        {
            var attribute = type.GetCustomAttribute<ModuleAttribute>(false);
            if (attribute != null && !type.IsAbstract) instance.Add(new ModuleInfo(type, attribute));
        }

        return instance;
    }

    /// <summary>The module of that name, or null when there is none.</summary>
    public ModuleInfo this[string name] => Find(m => m.Name == name);

    internal ModuleInfo Of(object module) => Find(m => m.Type == module.GetType());
}

public interface IModule
{
    ModuleInfo ModuleInfo { get; }
}
