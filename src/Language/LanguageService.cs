using System;
using System.Globalization;
using System.Resources;

namespace PELDEBEX.Client.Language;

/// <summary>The program's texts in the current language, from Strings.resx and its translations.</summary>
public static class LanguageService
{
    private static readonly ResourceManager texts = new ResourceManager("PELDEBEX.Client.Language.Strings", typeof(LanguageService).Assembly);
    private static CultureInfo culture = CultureInfo.CurrentUICulture;

    /// <summary>Raised with the new language's name when the language changes.</summary>
    public static event Action<object, string> LanguageChanged;

    public static void SetLanguage(string name)
    {
        culture = CultureInfo.GetCultureInfo(name);
        LanguageChanged?.Invoke(null, name);
    }

    /// <summary>The text of the key, formatted with the arguments; a key without a text stands as it is.</summary>
    public static string GetString(string key, params object[] args)
    {
        string text = texts.GetString(key, culture) ?? key;
        return args.Length == 0 ? text : string.Format(text, args);
    }
}

public static class StringLiterals
{
    public const string Locator = "Locator";
    public const string Selected = "Selected";
    public const string Gadgets = "Gadgets";
    public const string EditMode = "EditMode";
    public const string TypeFace = "Tahoma";
}

/// <summary>The kinds of item that gadgets show.</summary>
public enum ItemType
{
    Item,
    Note,
    Task
}

public static class ItemName
{
    public static string GetItemNamePlural(ItemType type) => LanguageService.GetString("ItemName." + type + ".Plural");
}
