/*
 * Frames a single gadget control in a dashboard with a header bar that shows its title and edit
 * and delete icons. SetGadget docks the gadget into the body panel, sizes the container to the
 * header height plus the gadget height, and subscribes to the gadget's config and height events,
 * which it passes on to its own listeners. The IsEditMode setter shows the icons, tints the header
 * and passes the mode to the gadget, so SetGadget must be called first. In edit mode, a left press
 * on the header or the title starts a move drag of the whole container, using cursors built by
 * CursorLib.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Library.WindowsAPI;


#endregion

namespace PELDEBEX.Client.Dashboard
{
    /// <summary>
    /// Container for Gadgets.
    /// </summary>
    public class ctrlGadgetContainer : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Container.
        /// </summary>
        private DevExpress.XtraEditors.PanelControl m_pnlContainer;
        /// <summary>
        /// Body.
        /// </summary>
        private DevExpress.XtraEditors.PanelControl m_pnlBody;
        /// <summary>
        /// Header.
        /// </summary>
        private DevExpress.XtraEditors.PanelControl m_pnlHeader;
        /// <summary>
        /// Title.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        /// <summary>
        /// Config.
        /// </summary>
        private PictureBox m_picConfig;
        /// <summary>
        /// Delete.
        /// </summary>
        private PictureBox m_picDelete;

        /// <summary>
        /// The designer components container is released only on explicit disposal; child controls
        /// sit in the Controls tree and base.Dispose releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the nesting: the container panel fills the control, the header is docked to the
        /// top at 26 pixels, the body fills the rest, and the icons are anchored top-right so they
        /// stay at the right edge when the width changes.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_pnlContainer = new DevExpress.XtraEditors.PanelControl();
            this.m_pnlBody = new DevExpress.XtraEditors.PanelControl();
            this.m_pnlHeader = new DevExpress.XtraEditors.PanelControl();
            this.m_picDelete = new System.Windows.Forms.PictureBox();
            this.m_picConfig = new System.Windows.Forms.PictureBox();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlContainer)).BeginInit();
            this.m_pnlContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlBody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlHeader)).BeginInit();
            this.m_pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_picDelete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picConfig)).BeginInit();
            this.SuspendLayout();
            // 
            // m_pnlContainer
            // 
            this.m_pnlContainer.Appearance.BackColor = System.Drawing.Color.White;
            this.m_pnlContainer.Appearance.Options.UseBackColor = true;
            this.m_pnlContainer.Controls.Add(this.m_pnlBody);
            this.m_pnlContainer.Controls.Add(this.m_pnlHeader);
            this.m_pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.m_pnlContainer.Name = "m_pnlContainer";
            this.m_pnlContainer.Size = new System.Drawing.Size(460, 442);
            this.m_pnlContainer.TabIndex = 0;
            // 
            // m_pnlBody
            // 
            this.m_pnlBody.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlBody.Location = new System.Drawing.Point(2, 28);
            this.m_pnlBody.Name = "m_pnlBody";
            this.m_pnlBody.Size = new System.Drawing.Size(456, 412);
            this.m_pnlBody.TabIndex = 1;
            // 
            // m_pnlHeader
            // 
            this.m_pnlHeader.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.m_pnlHeader.Appearance.Options.UseBackColor = true;
            this.m_pnlHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlHeader.Controls.Add(this.m_picDelete);
            this.m_pnlHeader.Controls.Add(this.m_picConfig);
            this.m_pnlHeader.Controls.Add(this.m_lblTitle);
            this.m_pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_pnlHeader.Location = new System.Drawing.Point(2, 2);
            this.m_pnlHeader.Name = "m_pnlHeader";
            this.m_pnlHeader.Size = new System.Drawing.Size(456, 26);
            this.m_pnlHeader.TabIndex = 0;
            // 
            // m_picDelete
            // 
            this.m_picDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_picDelete.Image = global::PELDEBEX.Client.Dashboard.Properties.Resources.delete;
            this.m_picDelete.Location = new System.Drawing.Point(428, 5);
            this.m_picDelete.Name = "m_picDelete";
            this.m_picDelete.Size = new System.Drawing.Size(16, 16);
            this.m_picDelete.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.m_picDelete.TabIndex = 2;
            this.m_picDelete.TabStop = false;
            // 
            // m_picConfig
            // 
            this.m_picConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_picConfig.Image = global::PELDEBEX.Client.Dashboard.Properties.Resources.edit;
            this.m_picConfig.Location = new System.Drawing.Point(406, 5);
            this.m_picConfig.Name = "m_picConfig";
            this.m_picConfig.Size = new System.Drawing.Size(16, 16);
            this.m_picConfig.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.m_picConfig.TabIndex = 1;
            this.m_picConfig.TabStop = false;
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.m_lblTitle.Location = new System.Drawing.Point(12, 6);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(369, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Gadget Name";
            // 
            // ctrlGadgetContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlContainer);
            this.Name = "ctrlGadgetContainer";
            this.Size = new System.Drawing.Size(460, 442);
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlContainer)).EndInit();
            this.m_pnlContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlBody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlHeader)).EndInit();
            this.m_pnlHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_picDelete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picConfig)).EndInit();
            this.ResumeLayout(false);

        }
        #region Private Fields Declaration
        /// <summary>
        /// Components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// IsEditMode.
        /// </summary>
        private bool m_isEditMode = false;
        /// <summary>
        /// Drag cursor.
        /// </summary>
        private Cursor m_dragCursor;
        /// <summary>
        /// Drag deny cursor.
        /// </summary>
        private Cursor m_dragCursorDeny;
        /// <summary>
        /// Default cursor.
        /// </summary>
        private Cursor m_defaultCursor;
        /// <summary>
        /// Header back color.
        /// </summary>
        private Color m_headerBackColor;
        #endregion

        #region Construct

        /// <summary>
        /// Default construct.
        /// </summary>
        public ctrlGadgetContainer()
        {
            InitializeComponent();
            // Saved after InitializeComponent so the IsEditMode setter can restore the designer
            // header colour when edit mode ends.
            m_headerBackColor = m_pnlHeader.Appearance.BackColor;
            InitEvents();
        }
        #endregion

        #region Private Methods
        private void InitEvents()
        {
            // The header and the title share one drag handler, so a press on the label text also
            // starts a drag, while presses inside the body do not.
            this.m_pnlHeader.MouseDown += new MouseEventHandler(ctrlGadgetContainer_MouseDown);
            this.m_lblTitle.MouseDown += new MouseEventHandler(ctrlGadgetContainer_MouseDown);
            // GiveFeedback is raised on the drag source, and this control is the source because
            // DoDragDrop passes this.
            this.GiveFeedback += new GiveFeedbackEventHandler(ctrlGadgetContainer_GiveFeedback);
            this.m_picConfig.Click += new EventHandler(m_picConfig_Click);
            this.m_picDelete.Click += new EventHandler(m_picDelete_Click);
        }



        #endregion

        #region Button
        /// <summary>
        /// Delete button clicked event.
        /// </summary>
        public event EventHandler DeleteClicked;

        private void m_picDelete_Click(object sender, EventArgs e)
        {
            // The gadget's Deleted runs before DeleteClicked listeners; with no gadget set, only
            // the event fires.
            if (m_gadget != null) m_gadget.Deleted();
            if (DeleteClicked != null) DeleteClicked(this, e);
        }

        /// <summary>
        /// Config button clicked event.
        /// </summary>
        public event EventHandler ConfigClicked;

        private void m_picConfig_Click(object sender, EventArgs e)
        {
            // Same order as delete: the gadget's OpenConfig runs first, then ConfigClicked
            // listeners.
            if (m_gadget != null) m_gadget.OpenConfig();
            if (ConfigClicked != null) ConfigClicked(this, e);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Is the control is in edit mode.
        /// </summary>
        public bool IsEditMode
        {
            set
            {
                m_isEditMode = value;
                this.m_picConfig.Visible = this.m_picDelete.Visible = value;
                // m_gadget is used without a null check here, so SetGadget must have run before
                // edit mode is set.
                m_gadget.IsEditMode = value;
                // Yellow marks edit mode; leaving it restores the colour saved in the constructor.
                this.m_pnlHeader.Appearance.BackColor = value ? Color.Yellow : m_headerBackColor;
            }
        }
        #endregion

        #region Drag & Drop

        /// <summary>
        /// MouseDown
        /// </summary>
        private void ctrlGadgetContainer_MouseDown(object sender, MouseEventArgs e)
        {
            // Drags start only in edit mode and only with the left button.
            if (!m_isEditMode) return;
            if (e.Button != MouseButtons.Left) return;

            // A new pair of cursors is built for every drag from the press point, and the finally
            // block disposes them.
            m_dragCursor = CursorLib.DrawCursor(Cursor.Current, e.Location, this, 0.5f);
            m_dragCursorDeny = CursorLib.DrawCursor(Cursors.No, e.Location, this, 0.5f);
            m_defaultCursor = Cursor.Current;
            try
            {
                Cursor.Current = m_dragCursor;
                // DoDragDrop blocks until the drop finishes or is cancelled; the finally block
                // then restores the cursor and frees both drag cursors even if the drag throws.
                this.DoDragDrop(this, DragDropEffects.Move);
            }
            finally
            {
                Cursor.Current = m_defaultCursor;
                m_dragCursor.Dispose();
                m_dragCursorDeny.Dispose();
            }
        }

        /// <summary>
        /// GiveFeedback
        /// </summary>
        private void ctrlGadgetContainer_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Replaces the system drag cursors: a Move effect shows the drag cursor, and any other
            // effect, None included, shows the deny cursor.
            e.UseDefaultCursors = false;
            if (e.Effect == DragDropEffects.Move)
                Cursor.Current = m_dragCursor;
            else
                Cursor.Current = m_dragCursorDeny;
        }
        #endregion

        #region Gadget
        /// <summary>
        /// Gadget.
        /// </summary>
        private IGadgetControl m_gadget;
        /// <summary>
        /// Gadget.
        /// </summary>
        public IGadgetControl Gadget
        {
            // Null until SetGadget is called.
            get { return m_gadget; }
        }

        /// <summary>
        /// SetGadget.
        /// </summary>
        public void SetGadget(IGadgetControl gadget)
        {
            // The gadget must also be a Control, because the casts below throw
            // InvalidCastException otherwise.
            m_gadget = gadget;

            // The height is read before docking, so the gadget's own height is used: a 26-pixel
            // header and a 200-pixel gadget give 226.
            int gadgetHeight = ((Control)m_gadget).Height;
            int height = m_pnlHeader.Height + gadgetHeight;
            this.Height = height;

            // The title is read only here, so later changes to gadget.Title do not update the
            // label.
            m_lblTitle.Text = gadget.Title;
            ((Control)m_gadget).Dock = DockStyle.Fill;
            m_pnlBody.Controls.Add((Control)m_gadget);
            m_gadget.ConfigChanged += new ConfigChangedEventHandler(m_gadget_ConfigChanged);
            m_gadget.HeightChanged += new HeightChangedEventHandler(m_gadget_HeightChanged);
        }

        /// <summary>
        /// HeightChanged
        /// </summary>
        public event HeightChangedEventHandler HeightChanged;

        private void m_gadget_HeightChanged(object sender, int height)
        {
            // With a 26-pixel header, a reported height of 150 makes the container 176 pixels
            // tall; listeners get the gadget's sender and height, not the container's.
            int newHeight = m_pnlHeader.Height + height;
            this.Height = newHeight;
            if (HeightChanged != null) HeightChanged(sender, height);
        }


        /// <summary>
        /// ConfigChanged
        /// </summary>
        public event ConfigChangedEventHandler ConfigChanged;

        private void m_gadget_ConfigChanged(object sender, String config)
        {
            // Passes the config string on unchanged, with the gadget as sender.
            if (ConfigChanged != null) ConfigChanged(sender, config);
        }
        #endregion
    }
}
