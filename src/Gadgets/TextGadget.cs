using System;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Gadgets;

/// <summary>
/// Example gadget: shows some lines of text, its config. OpenConfig turns the gadget into an
/// editor of that text; OK keeps the change and tells the dashboard. Its height follows the
/// lines it shows.
/// </summary>
public abstract class TextGadget : IGadgetControl
{
    private readonly Label view = new Label { Dock = DockStyle.Fill, Padding = new Padding(6) };
    private readonly TextBox editor = new TextBox { Dock = DockStyle.Fill, Multiline = true, Visible = false };
    private readonly Button okButton = new Button { Dock = DockStyle.Bottom, Text = "OK", Visible = false };
    private string text = string.Empty;
    private int bodyHeight;

    protected TextGadget()
    {
        okButton.Click += OnOkClick;
        Controls.AddRange(new Control[] { editor, okButton, view });
        BackColor = Color.White;
        ShowText();
    }

    public override bool IsEditMode { get; set; }

    public override void LoadConfig(string config)
    {
        text = config ?? string.Empty;
        ShowText();
    }

    public override void OpenConfig()
    {
        if (editor.Visible) return;

        editor.Text = text;
        view.Visible = false;
        editor.Visible = okButton.Visible = true;
        SetBodyHeight(Math.Max(bodyHeight, 120));
    }

    /// <summary>An edit still open when the gadget is removed is dropped.</summary>
    public override void Deleted() => ShowText();

    private void OnOkClick(object sender, EventArgs e)
    {
        bool changed = editor.Text != text;
        text = editor.Text;
        ShowText();
        if (changed) OnConfigChanged(text);
    }

    private void ShowText()
    {
        editor.Visible = okButton.Visible = false;
        view.Visible = true;
        view.Text = text;
        // At least three lines, and room for the frame's border below the body.
        int lines = Math.Max(3, text.Split('\n').Length);
        SetBodyHeight(view.Padding.Vertical + lines * TextRenderer.MeasureText("X", view.Font).Height + 10);
    }

    private void SetBodyHeight(int height)
    {
        if (height == bodyHeight) return;

        bodyHeight = Height = height;
        OnHeightChanged(height);
    }
}

[Module("Dashboard.Gadgets.Notes", AllowMultipleInstances = true, ItemType = ItemType.Note,
    GadgetTitle = "Gadget.Notes.Title", GadgetDescription = "Gadget.Notes.Description", GadgetImage = "PELDEBEX.Client.Icon.Notes.png")]
public sealed class NotesGadget : TextGadget
{
}

[Module("Dashboard.Gadgets.Tasks", AllowMultipleInstances = true, ItemType = ItemType.Task,
    GadgetTitle = "Gadget.Tasks.Title", GadgetDescription = "Gadget.Tasks.Description", GadgetImage = "PELDEBEX.Client.Icon.Tasks.png")]
public sealed class TasksGadget : TextGadget
{
}
