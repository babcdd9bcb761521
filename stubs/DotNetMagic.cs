// Stand-in for the third-party DotNetMagic tab control, which is not to be had here: the WinForms
// TabControl and TabPage with the members that FrmStdApps sets.
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    public class TabControl : System.Windows.Forms.TabControl
    {
        public bool IDEPixelArea { get; set; }

        public bool PositionTop
        {
            get { return Alignment == TabAlignment.Top; }
            set { Alignment = value ? TabAlignment.Top : TabAlignment.Bottom; }
        }
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
        public Color InactiveBackColor { get; set; }
        public Color InactiveTextBackColor { get; set; }
        public Color InactiveTextColor { get; set; }
        public Color SelectBackColor { get; set; }
        public Color SelectTextBackColor { get; set; }
        public Color SelectTextColor { get; set; }
        public bool Selected { get; set; }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string ToolTip
        {
            get { return ToolTipText; }
            set { ToolTipText = value; }
        }
    }
}
