using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Text;

namespace CloseCounterpointHoldWindow
{

    internal static class Program
    {
       
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow); 

        [DllImport("user32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);
      


        private static int WM_CLOSE = 0x0010;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            try
            {
                // Marks the main thread as background at lowest priority so the polling loop
                // yields to the sales software.
                Thread.CurrentThread.IsBackground = true;
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;

                HideHoldWindow();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Exception Message = {0}; InnerException = {1}", ex.Message, ex.InnerException), "Unable to find counterpoint Hold Window", MessageBoxButtons.OK);
            }
        }

        static void HideHoldWindow()
        {

            Stopwatch watch = Stopwatch.StartNew();
            int hwnd;
            do
            {
                string lpClassName = "TfrmPSPrintDocumentTS"; //we could use null here, then we only look by window title, but then other sales order window with same title would fail   FindWindowByCaption
                string lpWindowName = "Print";
                // When the foreground window's caption contains "Print", that full caption is used
                // for the exact-title match, so a print window titled with extra text can still be
                // found; otherwise only a window titled exactly "Print" matches.
                string caption = GetCaptionOfActiveWindow();
                if (caption != null && caption.Contains(lpWindowName))
                {
                    lpWindowName = caption;
                }

                IntPtr hWnd = FindWindow(lpClassName, lpWindowName);
                hwnd = (int)hWnd;
                string lpsClass = "TSPanel";
                IntPtr hwndChildAfter = IntPtr.Zero;
                      
                // Each FindWindowEx call continues from the previous child, so these walk the
                // first three TSPanel children in order; the results are not used afterwards.
                IntPtr childWnd1 = FindWindowEx(hWnd, hwndChildAfter, lpsClass, null);
				
                IntPtr childWnd2 = FindWindowEx(hWnd, childWnd1, lpsClass, null);
                IntPtr childWnd3 = FindWindowEx(hWnd, childWnd2, lpsClass, null);       
                // The handle is truncated to int for this test; a handle that is zero (not found)
                // or whose low 32 bits read as negative counts as not found and keeps the loop
                // polling.
                if (hwnd > 0)
                {
					// we need to allow some time to also init the document window after it's opened, before sending a close so close does not fail
					Thread.Sleep(400);
                   
                    // and indirectly close the proper form (cancel out the modality and law of C# for this one IT'S Forced!!!)
                    SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
                else

                {
                    Thread.Sleep(500);
                }
            } while (hwnd <= 0 && watch.ElapsedMilliseconds <= 90*1000);
        }

        /// <summary>
        /// Returns null when the foreground window has no caption or none can be read; captions
        /// longer than 255 characters are cut short.
        /// </summary>
        static string GetCaptionOfActiveWindow()
        {
            var handle = GetForegroundWindow();
            // Obtain the length of the text   
            StringBuilder Buff = new StringBuilder(256);
            var intLength = GetWindowText(handle, Buff, 256);
            if (intLength > 0)
            {
                return Buff.ToString();
            }

            return null;
        }

    }
}
