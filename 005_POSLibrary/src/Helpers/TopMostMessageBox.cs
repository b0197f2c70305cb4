/*
 * Shows message boxes that stay above other windows by owning them with a hidden topmost form, and
 * offers a diagnostic variant that only shows when the logging setting is on.
 */
using POSLibrary;
using System.Linq;
using System.Windows.Forms;

namespace POSLibrary.Helpers
{
    public static class TopMostMessageBox
    {
        public static DialogResult ShowDiagnosticMessageBox(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Hand) 
        {
            try
            {
                // Returns None when logging is off, so callers can tell that no box was shown.
                if (!Configurations.Instance.IS_LOGGING) 
                {
                    return DialogResult.None;
                }
            }
            catch 
            {
             //POSI-461 - Prevent this function from showing MessageBox when Configurations Settings info not available
              return DialogResult.None;
             }             
            return ShowMessageBox(text, caption, buttons, icon);
        }
        public static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Hand)
        {
            Form TopMostForm = new Form();
            TopMostForm.TopMost = true;
            TopMostForm.FormBorderStyle = FormBorderStyle.None;
            TopMostForm.ShowInTaskbar = false;
            TopMostForm.StartPosition = FormStartPosition.Manual;

            using (TopMostForm)
            {
                // The 1x1 owner sits at -32000,-32000 so it stays off-screen; it is shown before
                // MessageBox.Show so the dialog gets a topmost owner, and the using block disposes
                // it once the box closes.
                TopMostForm.SetBounds(-32000, -32000, 1, 1);
                TopMostForm.Show();
                return MessageBox.Show(TopMostForm, text, caption, buttons, icon);
            }
        }
    }
}
