/*
 * The test opens an xterm window with class TfrmPSPrintDocumentTS and title Print to act as the
 * print window, waits until FindWindow sees it, then runs CloseCounterpointHoldWindow.exe under
 * Mono and expects the closer to end, the xterm to exit and the window to be gone. Repo finds the
 * checkout root by walking up to CounterpointConnector.sln. StartMono puts stubs/user32/bin on the
 * Mono process's native library path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace Tests
{
    public class CloseHoldWindowTests
    {
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [Fact]
        public void ClosesThePrintWindowAndEnds()
        {
            var print = Process.Start(new ProcessStartInfo("xterm", "-class TfrmPSPrintDocumentTS -T Print") { UseShellExecute = false });
            try
            {
                // Polls every 100 ms for up to 10 s, so the closer starts only once the window
                // exists.
                Assert.True(Repo.WaitFor(() => FindWindow("TfrmPSPrintDocumentTS", "Print") != IntPtr.Zero, 10000), "print window stand-in did not appear");
                var closer = Repo.StartMono(Path.Combine("006_CloseCounterpointHoldWindow", "bin", "Debug", "net48", "CloseCounterpointHoldWindow.exe"));
                Assert.True(closer.WaitForExit(30000), "closer did not end");
                // The closer exiting is not enough: the xterm must also exit within 5 s, and no
                // window may be left.
                Assert.True(print.WaitForExit(5000), "print window stand-in still running");
                Assert.Equal(IntPtr.Zero, FindWindow("TfrmPSPrintDocumentTS", "Print"));
            }
            finally
            {
                // Kills the xterm only if it is still running, so a failed assertion does not
                // leave it open.
                if (!print.HasExited) print.Kill();
            }
        }
    }

    /// <summary>Paths of the checkout and the start of its programs under Mono.</summary>
    internal static class Repo
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "CounterpointConnector.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static Process StartMono(string exe, string args = "")
        {
            // The exe path is quoted so spaces in Root survive. The args are appended as given.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, exe) + "\" " + args) { UseShellExecute = false };
            info.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.Combine(Root, "stubs", "user32", "bin");
            return Process.Start(info);
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked before the clock, so one already true returns true at once
            // even with a zero timeout.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
