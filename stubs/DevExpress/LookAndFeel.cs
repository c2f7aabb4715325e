// Stand-in for DevExpress (not served by any registry here): the look-and-feel setting that
// PanelControl reads to choose how its border is painted.
namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle
    {
        Style3D,
        UltraFlat
    }

    public class LookAndFeelSettings
    {
        public LookAndFeelStyle Style { get; set; }

        public bool UseDefaultLookAndFeel { get; set; } = true;
    }
}
