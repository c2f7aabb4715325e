// Stand-in for DevExpress (not served by any registry here): the editors and panels that the
// dashboard uses, each built on the plain WinForms control that does the same work.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder
    }
}

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode
    {
        Default,
        None
    }

    public class XtraUserControl : UserControl
    {
    }

    /// <summary>A panel that scrolls its children; the mouse wheel can raise Scroll too.</summary>
    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl()
        {
            AutoScroll = true;
        }

        public bool FireScrollEventOnMouseWheel { get; set; }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (FireScrollEventOnMouseWheel)
                OnScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, VerticalScroll.Value, ScrollOrientation.VerticalScroll));
        }
    }

    /// <summary>A panel with a 2-pixel border that children docked in it leave free.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle;
        private readonly Dictionary<Control, int> rightDistances = new Dictionary<Control, int>();
        private bool laying;

        public PanelControl()
        {
            Appearance = new AppearanceSettings(this);
            Padding = new Padding(2);
            ResizeRedraw = true;
        }

        public AppearanceSettings Appearance { get; }

        public LookAndFeelSettings LookAndFeel { get; } = new LookAndFeelSettings();

        public new BorderStyles BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                Padding = new Padding(value == BorderStyles.NoBorder ? 0 : 2);
                Invalidate();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// A child anchored to the right keeps its distance from the right edge, whether shown or
        /// hidden (Mono moves only shown children, from distances it can lose while they hide).
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            laying = true;
            base.OnLayout(e);
            foreach (Control child in Controls)
            {
                if ((child.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Right && rightDistances.TryGetValue(child, out int distance))
                    child.Left = ClientSize.Width - distance - child.Width;
            }

            laying = false;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.LocationChanged += RecordRightDistance;
            e.Control.SizeChanged += RecordRightDistance;
        }

        private void RecordRightDistance(object sender, System.EventArgs e)
        {
            if (!laying) rightDistances[(Control)sender] = ClientSize.Width - ((Control)sender).Right;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (borderStyle == BorderStyles.NoBorder) return;
            if (!LookAndFeel.UseDefaultLookAndFeel && LookAndFeel.Style == LookAndFeelStyle.UltraFlat)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            else
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Etched);
        }
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode;

        public LabelControl()
        {
            Appearance = new AppearanceSettings(this);
            AutoSize = true;
        }

        public AppearanceSettings Appearance { get; }

        /// <summary>By default the label grows to its text; None keeps the size it is given.</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get => autoSizeMode;
            set
            {
                autoSizeMode = value;
                AutoSize = value != LabelAutoSizeMode.None;
            }
        }
    }

    public class MemoEdit : TextBox
    {
        public MemoEdit()
        {
            Multiline = true;
            Properties = new MemoEditProperties(this);
        }

        public MemoEditProperties Properties { get; }

        public object EditValue
        {
            get => Text;
            set => Text = value?.ToString();
        }
    }

    public class MemoEditProperties
    {
        private readonly TextBox owner;

        public MemoEditProperties(TextBox owner)
        {
            this.owner = owner;
        }

        public BorderStyles BorderStyle
        {
            get => owner.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default;
            set => owner.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
        }

        public ScrollBars ScrollBars
        {
            get => owner.ScrollBars;
            set => owner.ScrollBars = value;
        }
    }

    /// <summary>A button that stays pressed until it is clicked again.</summary>
    public class CheckButton : CheckBox
    {
        public CheckButton()
        {
            Appearance = System.Windows.Forms.Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
        }
    }
}
