/*
 * Shows every gadget from the dashboard config as a white panel with an icon, localized title and
 * description, and a toggle button, stacked in a scrollable area. Toggling a button adds or
 * removes that panel's gadget from CheckedList, which it finds through the panel's Tag. When the
 * form closes with any gadgets checked, they are appended to the first selected-gadget group and
 * the config is saved. The dashboard module is then asked to add them by name. The window title
 * follows language changes until disposal unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.EventArgs;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;
using PELDEBEX.View.Utils;
using PELDEBEX.Utils.Common;
using Microsoft.Extensions.Logging;

namespace PELDEBEX.Client.Dashboard;

[Module("Dashboard.Modules.AddGadgets", AllowMultipleInstances = true)]
public class FrmAddGadget : BaseForm
{
    private static readonly ILogger           logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
    /// <summary>
    /// Fallback icon, loaded from resources on first use and then reused for every gadget whose own
    /// image fails.
    /// </summary>
    private                  Image            imageNotFound;
    /// <summary>
    /// The user's current selection; CheckBoxCheckedChanged keeps it free of duplicates.
    /// </summary>
    private readonly         List<ModuleInfo> checkedList = new List<ModuleInfo>();
    private System.ComponentModel.IContainer components;
    private XtraScrollableControl ScrollableControlList;

    public FrmAddGadget()
    {
        // Must run first because it creates ScrollableControlList, which CreateGadgets fills.
        InitializeComponent();
        CreateGadgets();
        AddEventHandlers();
    }

    private void CreateGadgets()
    {
        SuspendLayout();
        try
        {
            var currentLocation = new Point(12, 12);
            // Gadgets are ordered by image resource name, not by title.
            foreach (ModuleInfo gadget in Config.Dashboard.GadgetList.OrderBy(x => x.GadgetImage))
            {
                PanelControl panel = CreateGadgetWrapper(gadget);
                panel.Location = currentLocation;
                ScrollableControlList.Controls.Add(panel);
                // Each panel is 105 pixels high, so a 111 step leaves a 6 pixel gap: panels sit at
                // Y = 12, 123, 234 and so on.
                currentLocation.Y += 111;
            }
            // Replaces the designer's placeholder title with the localized one.
            UpdateText();
        }
        finally
        {
            ResumeLayout();
        }
    }

    private void AddEventHandlers()
    {
        LanguageService.LanguageChanged += LanguageService_LanguageChanged;
        FormClosed                      += FrmAddGadget_FormClosed;
    }

    private void FrmAddGadget_FormClosed(object sender, FormClosedEventArgs e)
    {
        if (CheckedList.Count == 0) return;
        // Creates the first group when none exists, so index 0 below is valid.
        if (Config.Dashboard.GadgetSelected.Count == 0) Config.Dashboard.GadgetSelected.Add(new List<GadgetUnit>());
        var gadgets = new List<string>();
        foreach (ModuleInfo gadget in CheckedList)
        {
            Config.Dashboard.GadgetSelected[0].Add(new GadgetUnit(gadget.Name, null));
            gadgets.Add(gadget.Name);
        }

        // The config is saved before the dashboard is told to add the gadgets.
        Config.Dashboard.InstanceOf().SaveConfig();
        if (gadgets.Count > 0) Actions.PerformAction("Dashboard.Modules.Dashboard", DashboardActionDefs.AddGadgetDefID, this, new AddGadgetsEventArgs(gadgets));
    }

    private PanelControl CreateGadgetWrapper(ModuleInfo gadget)
    {
        var panel = new PanelControl();
        var title = new LabelControl();
        var details = new MemoEdit();
        var checkBox = new CheckButton();
        var picture = new PictureBox
        {
            Image    = CreateSmallImage(gadget.GadgetImage),
            Location = new Point(29, 25),
            Size     = new Size(32, 32),
            SizeMode = PictureBoxSizeMode.StretchImage
        };

        checkBox.Location = new Point(21, 71);
        checkBox.Size     = new Size(48, 23);
        // Buttons start unchecked, so they show the unselected caption; CheckBoxCheckedChanged
        // swaps it on each toggle.
        checkBox.Text     = LanguageService.GetString(StringLiterals.Locator);
        checkBox.CheckedChanged += CheckBoxCheckedChanged;
        // The description resource is formatted with two arguments: the plural item name, once as
        // is and once in lower case.
        details.EditValue = LanguageService.GetString(gadget.GadgetDescription, new object[] { ItemName.GetItemNamePlural(gadget.ItemType), ItemName.GetItemNamePlural(gadget.ItemType).ToLower() });
        details.Location  = new Point(82, 35);
        details.Properties.BorderStyle = BorderStyles.NoBorder;
        details.Properties.ScrollBars  = ScrollBars.None;
        details.Size                   = new Size(505, 52);
        title.Appearance.Font = new Font(StringLiterals.TypeFace, 8.25F, FontStyle.Bold);
        title.Location        = new Point(84, 17);
        title.Size            = new Size(49, 13);
        title.Text            = LanguageService.GetString(gadget.GadgetTitle, new object[] { ItemName.GetItemNamePlural(gadget.ItemType), ItemName.GetItemNamePlural(gadget.ItemType).ToLower() });
        panel.Appearance.BackColor         = Color.White;
        panel.Appearance.Options.UseBackColor = true;
        panel.Controls.Add(title);
        panel.Controls.Add(details);
        panel.Controls.Add(checkBox);
        panel.Controls.Add(picture);
        // Placeholder only; CreateGadgets sets the real position in the list.
        panel.Location              = new Point(12, 12);
        panel.LookAndFeel.Style     = LookAndFeelStyle.UltraFlat;
        panel.LookAndFeel.UseDefaultLookAndFeel = false;
        panel.Size                  = new Size(605, 105);
        // Links the panel back to its gadget so that the toggle handler can find it from the
        // button's parent.
        panel.Tag                   = gadget;
        return panel;
    }

    private Image CreateSmallImage()
    {
        if (imageNotFound == null)
        {
            const string resourceName = "PELDEBEX.Client.Icon.ImageNotFound.png";
            // Loaded from the assembly that contains ControlIconList, the same one that holds the
            // gadget images.
            var resource = System.Reflection.Assembly.GetAssembly(typeof(ControlIconList)).GetManifestResourceStream(resourceName);
            imageNotFound = new Bitmap(resource);
        }

        return imageNotFound;
    }

    /// <summary>
    /// Treats name as a manifest resource name in the icon assembly. A missing or unreadable
    /// resource raises an exception, which is logged, and the shared fallback image is used
    /// instead.
    /// </summary>
    private Image CreateSmallImage(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            try
            {
                return new Bitmap(System.Reflection.Assembly.GetAssembly(typeof(ControlIconList)).GetManifestResourceStream(name));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "CreateSmallImage failed. Using default image");
            }
        }

        return CreateSmallImage();
    }

    private void CheckBoxCheckedChanged(object sender, EventArgs e)
    {
        var     checkBox = (CheckButton)sender;
        // The parent is the panel built by CreateGadgetWrapper, whose Tag holds the gadget.
        var     panel    = checkBox.Parent;

        var gadget = (ModuleInfo)panel.Tag;
        if (checkBox.Checked)
        {
            checkBox.Text = LanguageService.GetString(StringLiterals.Selected);
            if (!CheckedList.Contains(gadget)) CheckedList.Add(gadget);
        }
        else
        {
            checkBox.Text = LanguageService.GetString(StringLiterals.Locator);
            if (CheckedList.Contains(gadget)) CheckedList.Remove(gadget);
        }
    }

    public List<ModuleInfo> CheckedList => checkedList;

    private void LanguageService_LanguageChanged(object obj, string text)
    {
        // The language event may be raised off the UI thread, so the title update is marshalled
        // back to it.
        if (InvokeRequired)
        {
            BeginInvoke(new Action(UpdateText));
        }
        else
        {
            UpdateText();
        }
    }

    private void UpdateText()
    {
        Text = LanguageService.GetString(StringLiterals.Gadgets);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // LanguageService is used through its type name. Removing the handler stops that event
            // from keeping the disposed form alive and updating its title.
            LanguageService.LanguageChanged -= LanguageService_LanguageChanged;
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets up the form layout: a 645 by 684 client area that the scrollable gadget list fills
    /// completely.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAddGadget));
        ScrollableControlList = new XtraScrollableControl();
        SuspendLayout();
        ScrollableControlList.Dock                        = DockStyle.Fill;
        ScrollableControlList.FireScrollEventOnMouseWheel = true;
        ScrollableControlList.Location                    = new Point(0, 0);
        ScrollableControlList.Name                        = "ScrollableControlList";
        ScrollableControlList.Size                        = new Size(645, 684);
        ScrollableControlList.TabIndex                    = 10;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode       = AutoScaleMode.Font;
        ClientSize          = new Size(645, 684);
        Controls.Add(ScrollableControlList);
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        Name = "FrmAddGadget";
        Text = "FrmAddGadget";
        ResumeLayout(false);
    }
}
