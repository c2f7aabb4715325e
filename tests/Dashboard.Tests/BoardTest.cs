using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDEBEX.Client.Dashboard.Tests;

/// <summary>
/// Each test starts with its own settings folder and nothing saved; the windows it opens are
/// closed after it, so that the next start makes a new dashboard.
/// </summary>
public abstract class BoardTest : IDisposable
{
    protected const string Notes = "Dashboard.Gadgets.Notes";
    protected const string Tasks = "Dashboard.Gadgets.Tasks";

    private readonly string settings = Path.Combine(Path.GetTempPath(), "dashboard-test-" + Guid.NewGuid().ToString("N"));
    private readonly List<Form> forms = new List<Form>();

    protected BoardTest()
    {
        Environment.SetEnvironmentVariable("PELDEBEX_SETTINGS_DIR", settings);
        Config.Dashboard.InstanceOf().LoadConfig();
    }

    protected string SettingsFile => Path.Combine(settings, "Dashboard.xml");

    public void Dispose()
    {
        forms.ForEach(form => form.Dispose());
        if (Directory.Exists(settings)) Directory.Delete(settings, true);
    }

    protected static GadgetUnit Unit(string name, string config = null) => new GadgetUnit(name, config);

    /// <summary>Saves the layout and reads it back from the file, as the next start does.</summary>
    protected static void SaveLayout(params GadgetUnit[][] columns)
    {
        Config.Dashboard.GadgetSelected.Clear();
        Config.Dashboard.GadgetSelected.AddRange(columns.Select(column => column.ToList()));
        Config.Dashboard.InstanceOf().SaveConfig();
        Config.Dashboard.InstanceOf().LoadConfig();
    }

    /// <summary>The layout that the next start finds, as gadget names and configs.</summary>
    protected static string[][] SavedLayout()
    {
        Config.Dashboard.InstanceOf().LoadConfig();
        return Config.Dashboard.GadgetSelected.Select(column => column.Select(u => u.Config == null ? u.Name : u.Name + "=" + u.Config).ToArray()).ToArray();
    }

    /// <summary>Starts the program's main window and gives its dashboard.</summary>
    protected CtrlDashboard Start()
    {
        var form = Show(new MainForm());
        return form.Controls.OfType<CtrlDashboard>().Single();
    }

    /// <summary>Closes the program and starts it again.</summary>
    protected CtrlDashboard Restart()
    {
        forms.ForEach(form => form.Dispose());
        forms.Clear();
        Config.Dashboard.InstanceOf().LoadConfig();
        return Start();
    }

    protected T Show<T>(T form) where T : Form
    {
        forms.Add(form);
        form.Show();
        Application.DoEvents();
        return form;
    }

    protected static void ClickEdit(CtrlDashboard dashboard)
    {
        dashboard.FindForm().Controls.OfType<ToolStrip>().Single().Items[1].PerformClick();
    }

    protected static XtraScrollableControl Board(CtrlDashboard dashboard) => Field<XtraScrollableControl>(dashboard, "scrollableControl");

    protected static List<CtrlGadgetContainer> Frames(CtrlDashboard dashboard) => Board(dashboard).Controls.OfType<CtrlGadgetContainer>().ToList();

    /// <summary>The frames on the board, column by column from the left, each as name=shown text.</summary>
    protected static string[][] Columns(CtrlDashboard dashboard) =>
        Frames(dashboard).GroupBy(f => f.Left).OrderBy(g => g.Key)
            .Select(g => g.OrderBy(f => f.Top).Select(f => f.Gadget.ModuleInfo.Name + "=" + Shown(f)).ToArray()).ToArray();

    protected static string Shown(CtrlGadgetContainer frame) => frame.Gadget.Controls.OfType<Label>().Single().Text;

    protected static CtrlGadgetContainer Frame(CtrlDashboard dashboard, string shown) => Frames(dashboard).Single(f => Shown(f) == shown);

    protected static void Click(CtrlGadgetContainer frame, string icon) => Call(Field<PictureBox>(frame, icon), "OnClick", EventArgs.Empty);

    /// <summary>Drags the frame over the board to a point of the board and, unless told not to, drops it there.</summary>
    protected static void Drag(CtrlDashboard dashboard, CtrlGadgetContainer frame, int x, int y, bool drop = true)
    {
        var board = Board(dashboard);
        var screen = board.PointToScreen(new System.Drawing.Point(x, y));
        var args = new DragEventArgs(new DataObject(frame), 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None);
        Call(board, "OnDragEnter", args);
        Call(board, "OnDragOver", args);
        if (drop) Call(board, "OnDragDrop", args);
    }

    protected static T Field<T>(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null) return (T)field.GetValue(target);
        }

        throw new MissingFieldException(name);
    }

    protected static object Call(object target, string name, params object[] args)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            if (method != null) return method.Invoke(target, args);
        }

        throw new MissingMethodException(name);
    }
}
