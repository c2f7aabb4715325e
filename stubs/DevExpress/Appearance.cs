// Stand-in for DevExpress (not served by any registry here): the appearance settings that the
// dashboard sets on panels and labels, applied to the owning WinForms control.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class AppearanceSettings
    {
        private readonly Control owner;
        private Color backColor;

        public AppearanceSettings(Control owner)
        {
            this.owner = owner;
            backColor = owner.BackColor;
            Options = new AppearanceOptions(Apply);
        }

        public AppearanceOptions Options { get; }

        public Color BackColor
        {
            get => backColor;
            set { backColor = value; Apply(); }
        }

        public Font Font
        {
            get => owner.Font;
            set => owner.Font = value;
        }

        // The back colour shows only while the options say to use it.
        private void Apply()
        {
            if (Options.UseBackColor) owner.BackColor = backColor;
        }
    }

    public class AppearanceOptions
    {
        private readonly Action changed;
        private bool useBackColor;

        public AppearanceOptions(Action changed)
        {
            this.changed = changed;
        }

        public bool UseBackColor
        {
            get => useBackColor;
            set { useBackColor = value; changed(); }
        }
    }
}
