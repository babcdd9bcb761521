/*
 * Paints a panel with an optional image and one of two border styles, and each property setter
 * calls Invalidate so that a change shows on the next repaint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CyreZo
{
    public enum FlexPanelShape
    {
        Box,
        Rectangle
    }

    /// <summary>
    /// A panel that paints DrawImage over its area, when set, and then its border: an etched box,
    /// or a flat rectangle in BorderColor.
    /// </summary>
    public class FlexPanel : Panel
    {
        /// <summary>
        /// This is read only when PanelShape is Rectangle, because the etched Box border ignores
        /// it.
        /// </summary>
        private Color borderColor = SystemColors.Control;
        private Image drawImage = null;
        private FlexPanelShape panelShape = FlexPanelShape.Box;

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public Image DrawImage
        {
            get { return drawImage; }
            set { drawImage = value; Invalidate(); }
        }

        public FlexPanelShape PanelShape
        {
            get { return panelShape; }
            set { panelShape = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // base.OnPaint raises the Paint event first, so anything drawn by Paint handlers lies
            // under the image and the border.
            base.OnPaint(e);
            // The image is stretched to fill ClientRectangle rather than drawn at its own size;
            // when it is null, only the border is painted.
            if (drawImage != null)
                e.Graphics.DrawImage(drawImage, ClientRectangle);

            // Any shape other than Box gets the flat solid border.
            if (panelShape == FlexPanelShape.Box)
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Etched);
            else
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, borderColor, ButtonBorderStyle.Solid);
        }
    }
}
