/*
 * Creates one shared WebView2 environment in the background and hands every caller the same
 * pending task, so a browser opened later reuses it. Begin fires the creation and swallows
 * synchronous errors; EnvironmentAsync keeps the task under a lock on _gate and replaces it only
 * after a fault or cancellation.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace ralraRix
{
    /// <summary>
    /// Pre-warms a shared WebView2 environment ("CoreWebView2Environment") by
    /// creating it early and in the background, so a browser that opens later
    /// can reuse it.
    /// </summary>
    internal static class SnippetWebViewWarmup {
        /// <summary>Guarded by <see cref="_gate"/>; reset after a failed attempt so a later one retries.</summary>
        private static Task<CoreWebView2Environment> _environment;

        /// <summary>
        /// Fallback folder: the running assembly's name under the user's temp directory.
        /// </summary>
        private static string DefaultUserDataFolder {
            get {
                return Path.Combine(Path.GetTempPath(), Assembly.GetExecutingAssembly().GetName().Name);
            }
        }

        /// <summary>
        /// Starts creating the shared environment in the background without ever
        /// blocking the caller and without letting a failure reach it.
        /// </summary>
        internal static void Begin(string userDataFolder = null) {
            try {
                // The task is not awaited, so a later failure stays inside it and surfaces only to
                // whoever awaits EnvironmentAsync; the catch sees only exceptions thrown
                // synchronously.
                EnvironmentAsync(userDataFolder);
            }
            catch {
                // The warm-up is purely optional.
            }
        }

        /// <summary>
        /// Returns the shared environment, creating it on first call or after a
        /// failed or cancelled attempt. Callers on the UI thread must never wait
        /// on the result.
        /// </summary>
        internal static Task<CoreWebView2Environment> EnvironmentAsync(string userDataFolder = null) {
            lock (_gate) {
                // A running or completed task is returned as is, so a folder passed on a later
                // call is ignored until an attempt fails or is cancelled.
                if (_environment == null || _environment.IsFaulted || _environment.IsCanceled) {
                    _environment = CoreWebView2Environment.CreateAsync(
                        null,
                        string.IsNullOrEmpty(userDataFolder) ? DefaultUserDataFolder : userDataFolder);
                }
                return _environment;
            }
        }

        private static readonly object _gate = new object();
    }
}
