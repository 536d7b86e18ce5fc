// Stand-in for DSkin, the WinForms skin library the updater's forms and controls derive from.
// No registry serves it: each type is the matching WinForms class with only the members that the
// updater's designer code sets; the skin properties are kept and not drawn.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DSkin.Forms
{
    public class DSkinForm : Form
    {
        public Color BorderColor { get; set; }
        public bool CanResize { get; set; }
        public Font CaptionFont { get; set; }
        public int CaptionHeight { get; set; }
        public bool DrawIcon { get; set; }
        public int Radius { get; set; }
        public Color ShadowColor { get; set; }
        public bool ShowShadow { get; set; }
        public bool ShowSystemButtons { get; set; }
    }
}

namespace DSkin.Controls
{
    public class DSkinUserControl : UserControl
    {
    }

    public class DSkinPanel : Panel
    {
        public Image RightBottom { get; set; }
        public Color FillColor { get; set; }
    }

    public class DSkinLabel : Label
    {
    }

    /// <summary>A label that acts as a button: its Click is the Label's.</summary>
    public class DSkinButton : DSkinLabel
    {
        public bool AdaptImage { get; set; }
        public Color BaseColor { get => BackColor; set => BackColor = value; }
        public Color ButtonBorderColor { get; set; }
        public int ButtonBorderWidth { get; set; }
        public DialogResult DialogResult { get; set; }
        public Color HoverColor { get; set; }
        public Image HoverImage { get; set; }
        public Image NormalImage { get; set; }
        public Color PressColor { get; set; }
        public Image PressedImage { get; set; }
        public int Radius { get; set; }
        public bool ShowButtonBorder { get; set; }
        public int TextPadding { get; set; }
    }

    public class DSkinProgressBar : ProgressBar
    {
        public DuiBackgroundRender DuiBackgroundRender { get; } = new DuiBackgroundRender();
        public Color[] ForeColors { get; set; }
        public float ForeColorsAngle { get; set; }
    }

    public class DuiBackgroundRender
    {
        public Color BorderColor { get; set; }
        public int Radius { get; set; }
        public bool RenderBorders { get; set; }
    }

    public class DSkinToolTip : ToolTip
    {
        public DSkinToolTip(IContainer container) : base(container)
        {
            Draw += (sender, e) => { e.DrawBackground(); e.DrawBorder(); e.DrawText(); };
        }

        public TextRenderingHint TextRenderingHint { get; set; }
    }
}
