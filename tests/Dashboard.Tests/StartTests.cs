/*
 * Checks that Start rebuilds the board from the saved layout: columns, order and each gadget's
 * config.
 */
using Xunit;

namespace PELDEBEX.Client.Dashboard.Tests;

public class StartTests : BoardTest
{
    [Fact]
    public void SavedLayoutComesBackInItsColumnsWithItsConfig()
    {
        SaveLayout(new[] { Unit(Notes, "buy milk") }, new[] { Unit(Tasks), Unit(Notes, "call Ann\nat five") });

        var dashboard = Start();

        // A unit saved without a config reads back with an empty value, and newlines in a config
        // are preserved.
        Assert.Equal(new[] { new[] { Notes + "=buy milk" }, new[] { Tasks + "=", Notes + "=call Ann\nat five" } }, Columns(dashboard));
    }

    [Fact]
    public void NothingSavedGivesAnEmptyBoard()
    {
        Assert.Empty(Frames(Start()));
    }

    [Fact]
    public void UnknownAndSecurityGadgetsAreSkippedAndTheirColumnStays()
    {
        SaveLayout(new[] { Unit("Dashboard.Gadgets.Security"), Unit("Dashboard.Gadgets.Gone") }, new[] { Unit(Notes, "n") });

        // Both skipped gadgets leave their column in place but empty, so the one remaining frame
        // is still in the second column.
        var frame = Assert.Single(Frames(Start()));

        // Two columns share the 1000-pixel board: the second starts at 20 + 470 + 20.
        Assert.Equal(510, frame.Left);
    }
}
