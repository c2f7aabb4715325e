/*
 * Starts the WinForms host, whose window creates the dashboard module by name, fills itself with
 * it and adds a tool strip with two buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Dashboard.EventArgs;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client;

public static class Program
{
    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.Run(new MainForm());
    }
}

/// <summary>The host's window: the dashboard and the two commands it waits for.</summary>
public class MainForm : Form
{
    public MainForm()
    {
        var dashboard = (Control)ModuleInfoCollection.InstanceOf()["Dashboard.Modules.Dashboard"].CreateModule();
        dashboard.Dock = DockStyle.Fill;

        var addGadgets = new ToolStripButton(LanguageService.GetString(StringLiterals.Gadgets));
        addGadgets.Click += (sender, e) =>
        {
            // The dialog is disposed when ShowDialog returns, so the next click creates a new one.
            using var dialog = (Form)ModuleInfoCollection.InstanceOf()["Dashboard.Modules.AddGadgets"].CreateModule();
            dialog.ShowDialog(this);
        };
        var editMode = new ToolStripButton(LanguageService.GetString(StringLiterals.EditMode)) { CheckOnClick = true };
        // Each change of the check state sends SwitchEditMode with the new state to the registered
        // live modules of the dashboard's name. The result is ignored.
        editMode.CheckedChanged += (sender, e) => Actions.PerformAction("Dashboard.Modules.Dashboard",
            DashboardActionDefs.SwitchEditModeDefID, this, new SwitchEditModeEventArgs(editMode.Checked));

        Text = "Dashboard";
        ClientSize = new Size(1000, 692);
        Controls.Add(dashboard);
        var commands = new ToolStrip();
        commands.Items.AddRange(new ToolStripItem[] { addGadgets, editMode });
        // The strip is added after the filled dashboard, so docking gives the strip its top band
        // first and the dashboard fills the rest.
        Controls.Add(commands);
    }
}
