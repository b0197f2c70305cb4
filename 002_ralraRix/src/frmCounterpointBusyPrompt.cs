/*
 * Builds a fixed-size, always-on-top dialog that shows a caller's message with Retry and Cancel
 * buttons, whose results become the dialog result. With no anchor rectangle Windows centres it on
 * the screen; with one, the constructor computes a spot beside that rectangle through PlaceNextTo
 * and places the form there manually.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ralraRix
{
    /// <summary>
    /// The "Counterpoint is busy" prompt: shows the given message with Retry and
    /// Cancel, placed next to Counterpoint's window when one is given.
    /// </summary>
    public class frmCounterpointBusyPrompt : Form {
        // Wide, short, big text, Retry directly under the message it answers
        // and Cancel to its right.
        private const int Gap = 12;
        private readonly Rectangle? _anchor;

        public frmCounterpointBusyPrompt(string message, Rectangle? counterpointWindow = null) {
            _anchor = counterpointWindow;
            Text = "lorlaVel - Counterpoint is busy";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            // Manual is needed for the Location set at the end of the constructor to be honoured.
            StartPosition = _anchor == null ? FormStartPosition.CenterScreen : FormStartPosition.Manual;
            // Layout uses 16-pixel margins: the 448-wide label and two 216-wide buttons with a
            // 16-pixel gap fill the width (16 + 216 + 16 + 216 + 16 = 480).
            ClientSize = new Size(480, 270);
            BackColor = Color.White;
            Font = new Font("Segoe UI", 11f);
            Label lblMessage = new Label() {
                Text = message,
                AutoSize = false,
                Location = new Point(16, 14),
                Size = new Size(448, 176),
                Font = new Font("Segoe UI", 12f),
                TextAlign = ContentAlignment.MiddleLeft
            };
            Button btnRetry = new Button() {
                Text = "Retry",
                DialogResult = DialogResult.Retry,
                Location = new Point(16, 202),
                Size = new Size(216, 52),
                Font = new Font("Segoe UI", 12f, FontStyle.Bold)
            };
            Button btnCancel = new Button() {
                Text = "Cancel",
                DialogResult = DialogResult.Cancel,
                Location = new Point(248, 202),
                Size = new Size(216, 52)
            };
            Controls.Add(lblMessage);
            Controls.Add(btnRetry);
            Controls.Add(btnCancel);
            // Enter triggers Retry and Esc triggers Cancel, each setting its button's
            // DialogResult.
            AcceptButton = btnRetry;
            CancelButton = btnCancel;
            // Centred above Counterpoint's own window, falling back below it or
            // onto the screen.
            if(_anchor != null)
                Location = PlaceNextTo(_anchor.Value, Size);
        }

        /// <summary>
        /// Top-left for a window of <paramref name="size"/> sitting centred above
        /// <paramref name="window"/>. If that would run off the top of the screen it
        /// goes below instead; if that does not fit either, it sits a third of the
        /// way down the screen's working area. It is kept inside the working area.
        /// </summary>
        private static Point PlaceNextTo(Rectangle window, Size size) {
            Rectangle surface = Screen.FromRectangle(window).WorkingArea;
            // Example: an 800x600 window at (100, 400) and a 500x300 prompt give left = 100 + 150
            // = 250 and top = 400 - 300 - 12 = 88.
            int left = window.Left + (window.Width - size.Width) / 2;
            int top = window.Top - size.Height - Gap;
            if(top < surface.Top)
                top = window.Bottom + Gap;
            // With the window's top at 200 and bottom at 800 on a 0-1040 working area, above gives
            // -112 and below gives 812, whose bottom 1112 overflows, so top becomes (1040 - 300) /
            // 3 = 246.
            if(top + size.Height > surface.Bottom)
                top = surface.Top + (surface.Height - size.Height) / 3;
            // Left is clamped into the working area on both sides; top is only kept from rising
            // above it.
            left = Math.Max(surface.Left, Math.Min(left, surface.Right - size.Width));
            top = Math.Max(surface.Top, top);
            return new Point(left, top);
        }
    }
}
