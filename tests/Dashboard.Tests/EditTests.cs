/*
 * These tests drive the dashboard board the way a user would and then check frame placement,
 * edit-mode looks and the persisted layout. Each test first saves a layout with SaveLayout and
 * then calls Start, so the board is built from that layout. It then clicks, drags, dispatches
 * actions or resizes the form. Private controls and methods are reached by their names through
 * Field and Call, so renaming configPictureBox, delPictureBox, m_pnlHeader or GetMoveAction breaks
 * these tests rather than the build.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Dashboard.EventArgs;
using Xunit;

namespace PELDEBEX.Client.Dashboard.Tests;

public class EditModeTests : BoardTest
{
    /// <summary>
    /// A frame counts as in edit mode only if all three signs hold: both header icons are visible
    /// and the header is yellow.
    /// </summary>
    private static bool InEditMode(CtrlGadgetContainer frame) =>
        Field<PictureBox>(frame, "configPictureBox").Visible && Field<PictureBox>(frame, "delPictureBox").Visible
        && Field<PanelControl>(frame, "m_pnlHeader").BackColor == Color.Yellow;

    [Fact]
    public void TheEditCommandSwitchesEveryFrameAndNewFramesTakeTheMode()
    {
        SaveLayout(new[] { Unit(Notes, "a") }, new[] { Unit(Tasks, "b") });
        var dashboard = Start();

        ClickEdit(dashboard);
        // The gadget is added through the action dispatcher while edit mode is on, to check that a
        // frame created afterwards also takes the mode.
        Actions.PerformAction("Dashboard.Modules.Dashboard", DashboardActionDefs.AddGadgetDefID, this, new AddGadgetsEventArgs(new() { Notes }));
        // The count of 3 is the two saved frames plus the added one.
        Assert.Equal(3, Frames(dashboard).Count(InEditMode));

        // A second click on edit toggles the mode back off.
        ClickEdit(dashboard);
        Assert.All(Frames(dashboard), frame =>
        {
            Assert.False(Field<PictureBox>(frame, "delPictureBox").Visible);
            Assert.Equal(SystemColors.Control, Field<PanelControl>(frame, "m_pnlHeader").BackColor);
        });
    }
}

public class RearrangeTests : BoardTest
{
    [Fact]
    public void DroppingPastTheLastColumnMakesANewColumnAndSavesTheLayout()
    {
        SaveLayout(new[] { Unit(Notes, "1"), Unit(Notes, "2") });
        var dashboard = Start();
        ClickEdit(dashboard);

        // By the quarter-width rule tested below, x = 800 is past 20 + 960 - 240 = 740, the start
        // of the right quarter of the lone 960-wide column, so the drop makes a new column.
        Drag(dashboard, Frame(dashboard, "2"), 800, 10);

        Assert.Equal(new[] { new[] { Notes + "=1" }, new[] { Notes + "=2" } }, Columns(dashboard));
        // Comparing the saved layout as well proves the drop was persisted, not just shown.
        Assert.Equal(new[] { new[] { Notes + "=1" }, new[] { Notes + "=2" } }, SavedLayout());
    }

    [Fact]
    public void DraggingNearTheTopOrBottomEdgeScrollsTheBoard()
    {
        // Eighty lines of text make the single frame tall enough for the board to scroll to 300.
        SaveLayout(new[] { Unit(Notes, string.Join("\n", Enumerable.Range(1, 80))) });
        var dashboard = Start();
        var board = Board(dashboard);
        CtrlGadgetContainer frame = Frames(dashboard).Single();
        board.AutoScrollPosition = new Point(0, 300);
        int start = board.VerticalScroll.Value;

        // With drop: false the drag stays open, so the board can keep scrolling while the point
        // sits near the top edge.
        Drag(dashboard, frame, 300, 10, drop: false);
        Drag(dashboard, frame, 300, 10, drop: false);
        int up = board.VerticalScroll.Value;
        Drag(dashboard, frame, 300, board.ClientSize.Height - 10, drop: false);

        Assert.True(up < start, $"scrolled up from {start} to {up}");
        Assert.True(board.VerticalScroll.Value > up, $"scrolled down from {up} to {board.VerticalScroll.Value}");
    }

    [Fact]
    public void TheMoveFollowsWhereThePointIs()
    {
        SaveLayout(new[] { Unit(Notes, "1"), Unit(Notes, "2") }, new[] { Unit(Tasks, "3") });
        var dashboard = Start();
        CtrlGadgetContainer second = Frame(dashboard, "2");
        // The dragged frame is the one at Index(0, 0), frame "1", so the gap above frame "2" lies
        // directly below it.
        MoveAction At(int x, int y) => (MoveAction)Call(dashboard, "GetMoveAction", new Index(0, 0), new Point(x, y));

        // Columns are 470 wide, at 20 and 510: the gap between them, and a quarter width on either side, makes a new column.
        MoveAction gap = At(500, 10);
        // At x = 500, the gap lies between 490 - 117.5 and 510 + 117.5, so a new column is
        // inserted at index 1, between the two columns.
        Assert.True(gap.IfNewColumn && gap.Column == 1 && gap.Row == 0);

        MoveAction into = At(700, 10);
        Assert.True(into.IfMoveColumn && into.IfMoveRow && into.Column == 1 && into.Row == 0);

        MoveAction past = At(900, 10);
        // At x = 900, past 980 - 117.5, a new column is appended after the last one, at index 2.
        Assert.True(past.IfNewColumn && past.Column == 2);

        // In its own column: the gap just below itself is no move; below the last frame is.
        Assert.False(At(300, second.Top - 10).IfMoveRow);
        MoveAction end = At(300, second.Bottom + 10);
        // Row 2 is one past both frames of column 0, so the frame moves to the end.
        Assert.True(end.IfMoveRow && end.Row == 2);

        MoveAction onAFrame = At(300, second.Top + 10);
        // A point over a frame body yields no action of any kind.
        Assert.False(onAFrame.IfNewColumn || onAFrame.IfMoveColumn || onAFrame.IfMoveRow);
    }

    [Fact]
    public void MovingDownWithinAColumnLandsAboveTheFrameBelowTheGap()
    {
        SaveLayout(new[] { Unit(Notes, "1"), Unit(Notes, "2"), Unit(Notes, "3") });
        var dashboard = Start();

        // Frame "1" is taken out before inserting, so landing above "3" gives the order 2, 1, 3.
        Drag(dashboard, Frame(dashboard, "1"), 300, Frame(dashboard, "3").Top - 10);

        Assert.Equal(new[] { new[] { Notes + "=2", Notes + "=1", Notes + "=3" } }, Columns(dashboard));
    }

    [Fact]
    public void AMoveThatEmptiesAColumnDropsItAndWidensTheRest()
    {
        SaveLayout(new[] { Unit(Notes, "1") }, new[] { Unit(Tasks, "2") });
        var dashboard = Start();

        Drag(dashboard, Frame(dashboard, "1"), 700, Frame(dashboard, "2").Bottom + 10);

        Assert.Equal(new[] { new[] { Tasks + "=2", Notes + "=1" } }, Columns(dashboard));
        // With one column left, it takes the full width: 1000 - 20 - 20 = 960.
        Assert.All(Frames(dashboard), frame => Assert.Equal(960, frame.Width));
        Assert.Equal(new[] { new[] { Tasks + "=2", Notes + "=1" } }, SavedLayout());
    }
}

public class DeleteTests : BoardTest
{
    [Fact]
    public void TheDeleteIconRemovesTheFrameAndItsEmptyColumnAndSaves()
    {
        SaveLayout(new[] { Unit(Notes, "a") }, new[] { Unit(Tasks, "b") });
        var dashboard = Start();
        ClickEdit(dashboard);

        Click(Frame(dashboard, "a"), "delPictureBox");

        CtrlGadgetContainer left = Assert.Single(Frames(dashboard));
        // The remaining frame moves to the left margin and gets the full 960-pixel width.
        Assert.Equal(new Rectangle(20, 20, 960, left.Height), left.Bounds);
        Assert.Equal(new[] { new[] { Tasks + "=b" } }, SavedLayout());
    }
}

public class ConfigureTests : BoardTest
{
    /// <summary>
    /// Single throws unless the config view is open with exactly one text box.
    /// </summary>
    private static TextBox Editor(CtrlGadgetContainer frame) => frame.Gadget.Controls.OfType<TextBox>().Single();

    /// <summary>Starts with one saved gadget and opens its config from its frame in edit mode.</summary>
    private CtrlGadgetContainer OpenConfig(string config)
    {
        SaveLayout(new[] { Unit(Notes, config) });
        var dashboard = Start();
        ClickEdit(dashboard);
        CtrlGadgetContainer frame = Frames(dashboard).Single();
        Click(frame, "configPictureBox");
        return frame;
    }

    [Fact]
    public void AChangedConfigIsSavedAndAppliedAtTheNextStart()
    {
        CtrlGadgetContainer frame = OpenConfig("old");

        Assert.Equal("old", Editor(frame).Text);
        Editor(frame).Text = "new";
        // The gadget's only button applies the edited config.
        frame.Gadget.Controls.OfType<Button>().Single().PerformClick();

        Assert.Equal(new[] { new[] { Notes + "=new" } }, SavedLayout());
        // Restart rebuilds the board from what was saved, so the new config must come back from
        // the layout.
        Assert.Equal(new[] { new[] { Notes + "=new" } }, Columns(Restart()));
    }

    [Fact]
    public void OpeningTheConfigAgainKeepsWhatIsBeingWritten()
    {
        CtrlGadgetContainer frame = OpenConfig("old");
        Editor(frame).Text = "half written";

        // Clicking the config icon again while the view is open must not reload the old config
        // over the edit.
        Click(frame, "configPictureBox");

        Assert.Equal("half written", Editor(frame).Text);
    }
}

public class ReflowTests : BoardTest
{
    [Fact]
    public void AGadgetGrowingResizesItsFrameAndMovesTheFramesBelow()
    {
        SaveLayout(new[] { Unit(Notes, "a"), Unit(Tasks, "b") });
        var dashboard = Start();
        ClickEdit(dashboard);
        CtrlGadgetContainer first = Frame(dashboard, "a");
        // The header height is read before the config opens, because the expected frame height is
        // built on it.
        int header = Field<PanelControl>(first, "m_pnlHeader").Height;

        // The open config needs at least 120 pixels.
        Click(first, "configPictureBox");

        Assert.Equal(header + 120, first.Height);
        // The frame below moves to keep the 20-pixel gap after the first frame grows.
        Assert.Equal(first.Bottom + 20, Frame(dashboard, "b").Top);
    }

    [Fact]
    public void ANewBoardWidthLaysTheColumnsOutAgain()
    {
        SaveLayout(new[] { Unit(Notes, "a") }, new[] { Unit(Tasks, "b") });
        var dashboard = Start();

        dashboard.FindForm().Width -= 200;

        // Two columns leave three 20-pixel margins, so with a 1000-wide board each column would be
        // (1000 - 60) / 2 = 470, and the second would start at 40 + 470 = 510.
        int width = (Board(dashboard).ClientSize.Width - 60) / 2;
        Assert.Equal(new[] { 20, 40 + width }, Frames(dashboard).Select(f => f.Left).OrderBy(x => x));
        Assert.All(Frames(dashboard), frame => Assert.Equal(width, frame.Width));
    }
}
