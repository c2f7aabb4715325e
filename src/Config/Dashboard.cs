using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PELDEBEX.Client.Framework;

namespace PELDEBEX.Client.Config;

/// <summary>
/// The dashboard's settings: the saved layout, kept in Dashboard.xml in the user's settings
/// folder (PELDEBEX_SETTINGS_DIR, when set, names another folder).
/// </summary>
public sealed class Dashboard
{
    private static readonly Dashboard instance = new Dashboard();

    static Dashboard()
    {
        instance.LoadConfig();
    }

    /// <summary>The saved layout: columns of gadgets, from left to right.</summary>
    public static List<List<GadgetUnit>> GadgetSelected { get; } = new List<List<GadgetUnit>>();

    /// <summary>The gadgets that the Add Gadgets dialog offers.</summary>
    public static List<ModuleInfo> GadgetList => ModuleInfoCollection.InstanceOf().FindAll(m => !string.IsNullOrEmpty(m.GadgetTitle));

    private static string FilePath => Path.Combine(
        Environment.GetEnvironmentVariable("PELDEBEX_SETTINGS_DIR") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PELDEBEX"),
        "Dashboard.xml");

    public static Dashboard InstanceOf() => instance;

    /// <summary>Reads the saved layout again; with nothing saved it is empty.</summary>
    public void LoadConfig()
    {
        GadgetSelected.Clear();
        if (!File.Exists(FilePath)) return;

        foreach (XElement column in XDocument.Load(FilePath).Root.Elements("Column"))
            GadgetSelected.Add(column.Elements("Gadget").Select(g => new GadgetUnit((string)g.Attribute("Name"), (string)g.Attribute("Config"))).ToList());
    }

    public void SaveConfig()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        new XElement("Dashboard", GadgetSelected.Select(column => new XElement("Column",
            column.Select(unit => new XElement("Gadget", new XAttribute("Name", unit.Name), unit.Config == null ? null : new XAttribute("Config", unit.Config))))))
            .Save(FilePath);
    }
}

/// <summary>A gadget of the saved layout: its module name and its config (null for none).</summary>
public class GadgetUnit
{
    public GadgetUnit(string name, string config)
    {
        Name = name;
        Config = config;
    }

    public string Name { get; }

    public string Config { get; }
}
