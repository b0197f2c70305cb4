/*
 * Sets the WebBrowser control's emulation level for this program to the newest Internet Explorer
 * mode (FEATURE_BROWSER_EMULATION under the current user), so pages are not shown in IE7 mode.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace ralraRix
{
    public static class WebBrowserHelper
    {
        private const string EmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
        private const int Ie11EdgeMode = 11001;

        public static void FixBrowserVersion()
        {
            try
            {
                string exeName = Path.GetFileName(Assembly.GetEntryAssembly()?.Location ?? "ralraRix.exe");
                using (var key = Registry.CurrentUser.CreateSubKey(EmulationKey))
                {
                    if (!(key.GetValue(exeName) is int current) || current != Ie11EdgeMode)
                        key.SetValue(exeName, Ie11EdgeMode, RegistryValueKind.DWord);
                }
            }
            catch (Exception)
            {
                // Without the setting pages open in the control's default mode.
            }
        }
    }
}
