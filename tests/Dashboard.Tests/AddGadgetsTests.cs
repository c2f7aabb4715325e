/*
 * Tests the Add Gadgets dialog, opened through its module entry, on BoardTest's fresh settings
 * folder. The tests tick the dialog's toggles, close it, and then check the frames on the
 * dashboard and the layout saved to the settings file.
 */
using System.IO;
using System.Linq;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Framework;
using Xunit;

namespace PELDEBEX.Client.Dashboard.Tests;

public class AddGadgetsTests : BoardTest
{
    private FrmAddGadget OpenDialog() => Show((FrmAddGadget)ModuleInfoCollection.InstanceOf()["Dashboard.Modules.AddGadgets"].CreateModule());

    /// <summary>
    /// The dialog's first control holds one panel per offered gadget. Sorted by Top, these panels
    /// yield their single CheckButtons in display order.
    /// </summary>
    private static CheckButton[] Toggles(FrmAddGadget dialog) =>
        dialog.Controls[0].Controls.Cast<PanelControl>().OrderBy(p => p.Top).Select(p => p.Controls.OfType<CheckButton>().Single()).ToArray();

    [Fact]
    public void TickedGadgetsAreSpreadOverTheColumnsAndAppendedToTheFirstSavedGroup()
    {
        SaveLayout(new[] { Unit(Notes, "a") }, new[] { Unit(Tasks, "b") });
        var dashboard = Start();
        var dialog = OpenDialog();

        // The panels are ordered by image name: Notes.png, then Tasks.png.
        foreach (CheckButton toggle in Toggles(dialog)) toggle.Checked = true;
        dialog.Close();

        // On screen, the new gadgets go one per column below the saved ones and show no text. In
        // the file, both are appended to the first column without a config, so they come back as
        // bare names.
        Assert.Equal(new[] { new[] { Notes + "=a", Notes + "=" }, new[] { Tasks + "=b", Tasks + "=" } }, Columns(dashboard));
        Assert.Equal(new[] { new[] { Notes + "=a", Notes, Tasks }, new[] { Tasks + "=b" } }, SavedLayout());
    }

    [Fact]
    public void ClosingWithNothingTickedChangesNothing()
    {
        var dashboard = Start();

        OpenDialog().Close();

        Assert.Empty(Frames(dashboard));
        // Closing with nothing ticked must not write the settings file at all.
        Assert.False(File.Exists(SettingsFile));
    }

    [Fact]
    public void TheToggleReadsAddedWhileOnAndOffTakesTheGadgetOutAgain()
    {
        var dialog = OpenDialog();
        CheckButton toggle = Toggles(dialog)[0];

        toggle.Checked = true;
        Assert.Equal("Added", toggle.Text);
        Assert.Equal(Notes, Assert.Single(dialog.CheckedList).Name);

        toggle.Checked = false;
        Assert.Equal("Add", toggle.Text);
        Assert.Empty(dialog.CheckedList);
    }

    [Fact]
    public void AnImageThatCannotLoadFallsBackToTheSharedDefault()
    {
        var dialog = OpenDialog();

        // Both calls must return the very same object, the default image.
        Assert.Same(Call(dialog, "CreateSmallImage"), Call(dialog, "CreateSmallImage", "PELDEBEX.Client.Icon.Missing.png"));
    }
}
