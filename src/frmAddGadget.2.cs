/*
 * Shows every gadget from the configured dashboard gadget list as a row with an icon, title,
 * description and an Add toggle, and it tracks which gadgets are toggled on. The constructor
 * builds the designer layout first, then adds the rows. Each toggle's handler finds its gadget's
 * ModuleInfo through the Tag on its parent row and adds it to or removes it from m_checkedList.
 * When the form closes, the checked gadgets are appended to the first group of the selected
 * gadgets. The configuration is then saved, and the gadget names are sent to the Dashboard module
 * as an AddGadgets action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.LookAndFeel;

using log4net;

using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.EventArgs;

namespace PELDEBEX.Client.Dashboard 
{
    [Module("Dashboard.Modules.AddGadgets", AllowMultipleInstances = true)]
	public class frmAddGadget : BaseForm 
	{
        private static readonly ILog m_logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        List<ModuleInfo> m_checkedList = new List<ModuleInfo>();

		private System.ComponentModel.IContainer components = null;

        private Image m_imgDefault;

        private DevExpress.XtraEditors.XtraScrollableControl m_pnlBody;

		public frmAddGadget() 
		{
			// InitializeComponent must run first because it creates m_pnlBody, which InitControls
			// fills with rows.
			InitializeComponent();

            InitControls();

            InitEvents();
		}

        private void InitControls()
        {
            SuspendLayout();

            try
            {
                // Rows are stacked from (12,12). Each row is 105 pixels high, so a step of 111
                // leaves a 6 pixel gap: the second row is at y=123 and the third at y=234.
                Point p = new Point(12,12);

                // Rows are sorted by image resource name, not by title.
                foreach (ModuleInfo m in PELDEBEX.Client.Config.Dashboard.GadgetList.OrderBy(t => t.GadgetImage))
                {
                    Control ctrlGadget = CreateGadgetPanel(m);

                    ctrlGadget.Location = p;

                    m_pnlBody.Controls.Add(ctrlGadget);

                    p.Y += 111;
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        private void InitEvents()
        {
            this.FormClosed += new FormClosedEventHandler(frmAddGadget_FormClosed);
        }

        private void frmAddGadget_FormClosed(object sender, FormClosedEventArgs e)
        {
            // CheckedList returns m_checkedList itself, so this holds whatever the toggles left
            // when the form closed.
            List<ModuleInfo> list = CheckedList;
            
            // If nothing was checked, the configuration is left untouched and nothing is saved or
            // sent.
            if (list.Count == 0) return;

            // Makes sure group index 0 exists before gadgets are appended to it.
            if (PELDEBEX.Client.Config.Dashboard.GadgetSelected.Count == 0) PELDEBEX.Client.Config.Dashboard.GadgetSelected.Add(new List<GadgetUnit>());

            List<string> keys = new List<string>();

            foreach (ModuleInfo m in CheckedList)
            {
                // Every checked gadget goes into the first group, whatever other groups exist.
                PELDEBEX.Client.Config.Dashboard.GadgetSelected[0].Add(new GadgetUnit(m.Name, null));

                keys.Add(m.Name);
            }

            PELDEBEX.Client.Config.Dashboard.instanceOf().SaveConfig();

            if (keys.Count != 0) Actions.PerformAction("Dashboard.Modules.Dashboard", "Dashboard.SupportedKeys.AddGadgets", this, new AddGadgetsEventArgs(keys));
        }

        private Control CreateGadgetPanel(ModuleInfo attr)
        {
            DevExpress.XtraEditors.PanelControl pnl = new DevExpress.XtraEditors.PanelControl();
            DevExpress.XtraEditors.LabelControl lblTitle = new DevExpress.XtraEditors.LabelControl();
            DevExpress.XtraEditors.MemoEdit txtObjective = new DevExpress.XtraEditors.MemoEdit();
            DevExpress.XtraEditors.CheckButton chkAdd = new DevExpress.XtraEditors.CheckButton();

            PictureBox pic = new PictureBox();
            // GetImage returns the shared default icon when the gadget has no image or its image
            // cannot be loaded.
            pic.Image = GetImage(attr.GadgetImage);
            pic.Location = new Point(29, 25);
            pic.Size = new Size(32, 32);
            pic.SizeMode = PictureBoxSizeMode.StretchImage;

            chkAdd.Location = new Point(21, 71);
            chkAdd.Size = new Size(48, 23);
            chkAdd.Text = "Add";
            // All toggle buttons share one handler, which tells the gadgets apart only through the
            // parent row's Tag.
            chkAdd.CheckedChanged += new EventHandler(checkButton_CheckedChanged);

            txtObjective.EditValue = attr.GadgetDescription;
            txtObjective.Location = new Point(82, 35);
            txtObjective.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            txtObjective.Properties.ScrollBars = ScrollBars.None;
            txtObjective.Size = new Size(505, 52);

            lblTitle.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            lblTitle.Location = new Point(84, 17);
            lblTitle.Size = new Size(49, 13);
            lblTitle.Text = attr.GadgetTitle;

            pnl.Appearance.BackColor = Color.White;
            pnl.Appearance.Options.UseBackColor = true;

            pnl.Controls.Add(lblTitle);
            pnl.Controls.Add(txtObjective);
            pnl.Controls.Add(chkAdd);
            pnl.Controls.Add(pic);

            pnl.Location = new Point(12, 12);
            pnl.LookAndFeel.Style = LookAndFeelStyle.UltraFlat;
            pnl.LookAndFeel.UseDefaultLookAndFeel = false;
            pnl.Size = new Size(605, 105);

            // The row carries its ModuleInfo so checkButton_CheckedChanged can recover it from
            // chk.Parent.Tag.
            pnl.Tag = attr;

            return pnl;
        }

        /// <summary>
        /// Loads the default icon on the first call only and caches it in m_imgDefault, so every
        /// row without its own image shares one Bitmap.
        /// </summary>
        private Image GetDefaultImage()
        {
            if (m_imgDefault == null)
            {
                String strResource = "PELDEBEX.Client.Icon.Icons.edit.ico";
                System.IO.Stream stream = Assembly.GetAssembly(typeof(PELDEBEX.Client.Icon.ControlIconList)).GetManifestResourceStream(strResource);
                m_imgDefault = new Bitmap(stream);
            }

            return m_imgDefault;
        }

        private Image GetImage(String resource)
        {
            // A null or empty resource name goes straight to the default icon. Any exception while
            // reading or decoding the named resource is logged, and then the default icon is used.
            if (!String.IsNullOrEmpty(resource))
            {
                try
                {
                    System.IO.Stream stream = Assembly.GetAssembly(typeof(PELDEBEX.Client.Icon.ControlIconList)).GetManifestResourceStream(resource);

                    return new Bitmap(stream);
                }
                catch (Exception x)
                {
                    m_logger.Error(x);
                }
            }

            return GetDefaultImage();
        }

        private void checkButton_CheckedChanged(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.CheckButton chk = (DevExpress.XtraEditors.CheckButton)sender;
            // This cast works because the button is added directly to a row whose Tag is a
            // ModuleInfo.
            ModuleInfo info = (ModuleInfo)chk.Parent.Tag;

            if (chk.Checked)
            {
                chk.Text = "Added";

                // The Contains checks keep each ModuleInfo in the list at most once. They also
                // make toggling on twice, or off when absent, do nothing.
                if (!m_checkedList.Contains(info)) m_checkedList.Add(info);
            }
            else
            {
                // Unchecking restores the original "Add" caption and drops the gadget, so only
                // buttons still checked at close are applied.
                chk.Text = "Add";

                if (m_checkedList.Contains(info)) m_checkedList.Remove(info);
            }
        }

        public List<ModuleInfo> CheckedList
        {
            get
            {
                return m_checkedList;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		private void InitializeComponent()
		{
            this.m_pnlBody = new DevExpress.XtraEditors.XtraScrollableControl();
            this.SuspendLayout();
            // 
            // m_pnlBody
            // 
            this.m_pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlBody.FireScrollEventOnMouseWheel = true;
            this.m_pnlBody.Location = new System.Drawing.Point(0, 0);
            this.m_pnlBody.Name = "m_pnlBody";
            this.m_pnlBody.Size = new System.Drawing.Size(645, 684);
            this.m_pnlBody.TabIndex = 10;
            // 
            // frmAddGadget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(645, 684);
            this.Controls.Add(this.m_pnlBody);
            this.Name = "frmAddGadget";
            this.Text = "Add Gadgets";
            this.ResumeLayout(false);

		}
	}
}
