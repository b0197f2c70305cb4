/*
 * The horizontal separator the gift form places between its sections: a label that paints a
 * line across its middle instead of its text. BorderStyle picks the line (None draws nothing,
 * FixedSingle one dark line, Fixed3D a dark line over a light one).
 */
using System.Drawing;
using System.Windows.Forms;

namespace ralraRix
{
    public class Line : Label
    {
        private BorderStyle _borderStyle = BorderStyle.Fixed3D;

        public new BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int y = Height / 2;
            if (_borderStyle != BorderStyle.None)
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, Width, y);
            if (_borderStyle == BorderStyle.Fixed3D)
                e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, Width, y + 1);
        }
    }
}
