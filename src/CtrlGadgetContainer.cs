/*
 * Frames one gadget control in a panel with a header strip that holds a title, a config icon and a
 * delete icon. SetGadget docks the gadget into the body, sizes the container to header plus gadget
 * height, takes the title from the gadget type's ModuleAttribute, and forwards the gadget's height
 * and config events to this control's listeners. IsEditMode shows the icons, tints the header
 * yellow and lets a left-button press on the header drag the whole container as a Move. SetGadget
 * must run before IsEditMode is set, because the setter writes to the gadget directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Dashboard.Properties;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.WindowsAPI;

namespace PELDEBEX.Client.Dashboard
{
    public class CtrlGadgetContainer : XtraUserControl
    {
        #region Drag and Drop
        /// <summary>
        /// Built on each header press and disposed when that drag ends; shown whenever the target
        /// reports an effect other than Move.
        /// </summary>
        private Cursor dragScreenCursor;
        /// <summary>
        /// Shown while the target accepts a Move.
        /// </summary>
        private Cursor dragCursor;
        private Cursor prevCursor;
        #endregion

        #region Events
        public event EventHandler DeleteClicked;

        public event EventHandler ConfigClicked;

        public event HeightChangedEventHandler HeightChanged;

        public event ConfigChangedEventHandler ConfigChanged;
        #endregion

        #region Member Variables
        private bool isEditMode;
        /// <summary>
        /// Designer color captured in the constructor and restored when edit mode is switched off.
        /// </summary>
        private readonly Color headerBackColor;

        // ReSharper disable once InconsistentNaming
        private IGadgetControl myGadget;
        #endregion

        #region Control Variables

        private IContainer components;
        private PanelControl m_pnlContainer;
        private PanelControl m_pnlBody;
        private PanelControl m_pnlHeader;
        private LabelControl titleLabel;
        private PictureBox configPictureBox;
        private PictureBox delPictureBox;
        #endregion

        #region Constructor and Init

        public CtrlGadgetContainer()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the header panel.
            headerBackColor = m_pnlHeader.Appearance.BackColor;
            InitializeFormEvents();
        }

        private void InitializeFormEvents()
        {
            // The title label covers much of the header, so it gets the same handler and a press
            // on the text also starts a drag.
            m_pnlHeader.MouseDown += Header_MouseDown;
            titleLabel.MouseDown += Header_MouseDown;
            GiveFeedback += GadgetContainer_GiveFeedback;

            configPictureBox.Click += btnConfig_Click;
            delPictureBox.Click += btnDelete_Click;
        }

        #endregion

        #region Delete Button Handlers

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The gadget is told first, then outside listeners.
            myGadget?.Deleted();
            DeleteClicked?.Invoke(this, e);
        }

        #endregion

        #region Config Button Handlers

        private void btnConfig_Click(object sender, EventArgs e)
        {
            myGadget?.OpenConfig();
            ConfigClicked?.Invoke(this, e);
        }
        #endregion

        #region Properties
        public bool IsEditMode
        {
            set
            {
                isEditMode = value;
                // Setter only; Header_MouseDown reads the field to decide whether dragging is
                // allowed.
                configPictureBox.Visible = delPictureBox.Visible = value;
                myGadget.IsEditMode = value;
                m_pnlHeader.Appearance.BackColor = value ? Color.Yellow : headerBackColor;
            }
        }

        #endregion

        #region Drag and Drop
        private void Header_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isEditMode)
            {
                return;
            }

            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // Both cursors are drawn from the press point inside this control, one from the
            // current cursor and one from Cursors.No.
            dragCursor = CursorLib.DrawCursor(Cursor.Current, e.Location, this, 0.5f);
            dragScreenCursor = CursorLib.DrawCursor(Cursors.No, e.Location, this, 0.5f);

            // DoDragDrop blocks until the drop ends, so the finally block restores the cursor and
            // frees both drag cursors even if the drag throws.
            prevCursor = Cursor.Current;
            try
            {
                Cursor.Current = dragCursor;
                DoDragDrop(this, DragDropEffects.Move);
            }
            finally
            {
                Cursor.Current = prevCursor;
                dragCursor.Dispose();
                dragScreenCursor.Dispose();
            }
        }

        private void GadgetContainer_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Without this, the system's own drag cursors would replace the ones set below.
            e.UseDefaultCursors = false;
            // Move shows the drag cursor; None, Copy or any other effect shows the one built from
            // Cursors.No.
            Cursor.Current = (e.Effect == DragDropEffects.Move) ? dragCursor : dragScreenCursor;
        }
        #endregion

        public IGadgetControl Gadget => myGadget;

        public void SetGadget(IGadgetControl gadget)
        {
            myGadget = gadget;
            // Uses the gadget's height before it is docked, e.g. header 26 plus gadget 300 gives
            // 326.
            Height = m_pnlHeader.Height + myGadget.Height;

            titleLabel.Text = GetGadgetHeaderText(gadget);

            myGadget.Dock = DockStyle.Fill;
            m_pnlBody.Controls.Add(myGadget);

            myGadget.ConfigChanged += myGadget_ConfigChanged;
            myGadget.HeightChanged += myGadget_HeightChanged;
        }

        private string GetGadgetHeaderText(IGadgetControl control)
        {
            // Inherited attributes are ignored, and only the first attribute found is used.
            var attributes = control.GetType().GetCustomAttributes(typeof(ModuleAttribute), false);
            if (attributes.Length == 0)
            {
                return null;
            }

            var title = ((ModuleAttribute)attributes[0]).GadgetTitle;
            var nameOfItem = ItemName.GetItemNamePlural(((ModuleAttribute)attributes[0]).ItemType);
            // A missing or empty title yields null, leaving the header label without text.
            if (string.IsNullOrEmpty(title))
            {
                return null;
            }

            // The title is used as a language key, with the plural item name passed as its
            // argument.
            return LanguageService.GetString(title, nameOfItem);
        }

        private void myGadget_HeightChanged(object sender, int value)
        {
            // The sender forwarded is the gadget, not this container.
            Height = m_pnlHeader.Height + value;

            HeightChanged?.Invoke(sender, value);
        }

        private void myGadget_ConfigChanged(object sender, string arg)
        {
            // Passed on unchanged, with the gadget as sender.
            ConfigChanged?.Invoke(sender, arg);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The header is docked top at 26 pixels, the body fills the rest, and both icons are
        /// anchored to the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            m_pnlContainer = new PanelControl();
            m_pnlBody = new PanelControl();
            m_pnlHeader = new PanelControl();
            delPictureBox = new PictureBox();
            configPictureBox = new PictureBox();
            titleLabel = new LabelControl();
            ((System.ComponentModel.ISupportInitialize)m_pnlContainer).BeginInit();
            m_pnlContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_pnlBody).BeginInit();
            ((System.ComponentModel.ISupportInitialize)m_pnlHeader).BeginInit();
            m_pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)delPictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)configPictureBox).BeginInit();
            SuspendLayout();
            // 
            // m_pnlContainer
            // 
            m_pnlContainer.Appearance.BackColor = Color.White;
            m_pnlContainer.Appearance.Options.UseBackColor = true;
            m_pnlContainer.Controls.Add(m_pnlBody);
            m_pnlContainer.Controls.Add(m_pnlHeader);
            m_pnlContainer.Dock = DockStyle.Fill;
            m_pnlContainer.Location = new Point(0, 0);
            m_pnlContainer.Name = "m_pnlContainer";
            m_pnlContainer.Size = new Size(460, 442);
            m_pnlContainer.TabIndex = 0;
            // 
            // m_pnlBody
            // 
            m_pnlBody.BorderStyle = BorderStyles.NoBorder;
            m_pnlBody.Dock = DockStyle.Fill;
            m_pnlBody.Location = new Point(2, 28);
            m_pnlBody.Name = "m_pnlBody";
            m_pnlBody.Size = new Size(456, 412);
            m_pnlBody.TabIndex = 1;
            // 
            // m_pnlHeader
            // 
            m_pnlHeader.Appearance.BackColor = SystemColors.Control;
            m_pnlHeader.Appearance.Options.UseBackColor = true;
            m_pnlHeader.BorderStyle = BorderStyles.NoBorder;
            m_pnlHeader.Controls.Add(delPictureBox);
            m_pnlHeader.Controls.Add(configPictureBox);
            m_pnlHeader.Controls.Add(titleLabel);
            m_pnlHeader.Dock = DockStyle.Top;
            m_pnlHeader.Location = new Point(2, 2);
            m_pnlHeader.Name = "m_pnlHeader";
            m_pnlHeader.Size = new Size(456, 26);
            m_pnlHeader.TabIndex = 0;
            // 
            // delPictureBox
            // 
            delPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            delPictureBox.Image = Resources.delete;
            delPictureBox.Location = new Point(428, 5);
            delPictureBox.Name = "delPictureBox";
            delPictureBox.Size = new Size(16, 16);
            delPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            delPictureBox.TabIndex = 2;
            delPictureBox.TabStop = false;
            // 
            // configPictureBox
            // 
            configPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            configPictureBox.Image = Resources.edit;
            configPictureBox.Location = new Point(406, 5);
            configPictureBox.Name = "configPictureBox";
            configPictureBox.Size = new Size(16, 16);
            configPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            configPictureBox.TabIndex = 1;
            configPictureBox.TabStop = false;
            // 
            // titleLabel
            // 
            titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            titleLabel.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            titleLabel.AutoSizeMode = LabelAutoSizeMode.None;
            titleLabel.Location = new Point(12, 6);
            titleLabel.Name = "titleLabel";
            titleLabel.Size = new Size(369, 13);
            titleLabel.TabIndex = 0;
            titleLabel.Text = "lblContainerTitle";
            // 
            // CtrlGadgetContainer
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_pnlContainer);
            Name = "CtrlGadgetContainer";
            Size = new Size(460, 442);
            ((System.ComponentModel.ISupportInitialize)m_pnlContainer).EndInit();
            m_pnlContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)m_pnlBody).EndInit();
            ((System.ComponentModel.ISupportInitialize)m_pnlHeader).EndInit();
            m_pnlHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)delPictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)configPictureBox).EndInit();
            ResumeLayout(false);

        }
    }
}
