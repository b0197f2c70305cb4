/*
 * Stand-in for the WebView2 browser control (Microsoft.Web.WebView2.WinForms and .Core), which needs
 * the Windows-only WebView2 runtime. Only the members the connector uses. It loads the page over HTTP
 * and shows its text (tags stripped) in a read-only text box; it runs no script. In place of a user
 * filling in and sending the page's first form, SubmitFormAsync sends it (GET or POST to its action)
 * with its inputs, the given fields replacing those of the same name; with the environment variable
 * WEBVIEW2_STANDIN_SUBMIT set (fields as "a=1&b=2", may be empty), the control sends by itself the
 * first form of each page it loads, unless the page is the same as the one it sent last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null) =>
            Task.FromResult(new CoreWebView2Environment());
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess) { IsSuccess = isSuccess; }
        public bool IsSuccess { get; }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        static readonly HttpClient Http = new HttpClient();
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        readonly TextBox _text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        Uri _source;
        string _html = "";
        string _sent;

        public WebView2() { Controls.Add(_text); }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null) => Task.CompletedTask;

        /// <summary>The page shown; setting it loads the page.</summary>
        public Uri Source
        {
            get => _source;
            set { var _ = NavigateAsync(new HttpRequestMessage(HttpMethod.Get, value)); }
        }

        /// <summary>
        /// Stand-in only: sends the page's first form to its action with the form's inputs (unchecked
        /// boxes and buttons left out); fields ("a=1&amp;b=2") replace the inputs of the same name.
        /// </summary>
        public Task SubmitFormAsync(string fields = null)
        {
            var form = Regex.Match(_html, @"<form\b([^>]*)>(.*?)</form>", Opt);
            if (!form.Success) throw new InvalidOperationException("The page holds no form.");
            var values = Regex.Matches(form.Groups[2].Value, @"<input\b[^>]*>", Opt).Cast<Match>().Select(m => m.Value)
                .Where(t => !Regex.IsMatch(Attr(t, "type") ?? "", "^(submit|button|reset|image)$", RegexOptions.IgnoreCase)
                    && (!Regex.IsMatch(Attr(t, "type") ?? "", "^(checkbox|radio)$", RegexOptions.IgnoreCase) || Regex.IsMatch(t, @"\schecked\b", Opt))
                    && Attr(t, "name") != null)
                .Select(t => new KeyValuePair<string, string>(Attr(t, "name"), Attr(t, "value") ?? "")).ToList();
            var given = (fields ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(Decode(p[0]), p.Length > 1 ? Decode(p[1]) : "")).ToList();
            values = values.Where(v => !given.Any(g => g.Key == v.Key)).Concat(given).ToList();
            var action = new Uri(_source, Attr(form.Groups[1].Value, "action") ?? "");
            var request = string.Equals(Attr(form.Groups[1].Value, "method"), "post", StringComparison.OrdinalIgnoreCase)
                ? new HttpRequestMessage(HttpMethod.Post, action) { Content = new FormUrlEncodedContent(values) }
                : new HttpRequestMessage(HttpMethod.Get, new UriBuilder(action) { Query = new FormUrlEncodedContent(values).ReadAsStringAsync().Result }.Uri);
            return NavigateAsync(request);
        }

        async Task NavigateAsync(HttpRequestMessage request)
        {
            bool ok;
            try
            {
                using (var response = await Http.SendAsync(request).ConfigureAwait(true))
                {
                    _source = response.RequestMessage.RequestUri;
                    _html = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                    ok = response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                (_source, _html, ok) = (request.RequestUri, WebUtility.HtmlEncode(ex.GetBaseException().Message), false);
            }
            if (IsDisposed) return;
            _text.Text = ToText(_html);
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(ok));
            var auto = Environment.GetEnvironmentVariable("WEBVIEW2_STANDIN_SUBMIT");
            if (ok && auto != null && _html != _sent && !IsDisposed && Regex.IsMatch(_html, @"<form\b", Opt))
            {
                _sent = _html;
                await SubmitFormAsync(auto).ConfigureAwait(true);
            }
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, @"\s" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", Opt);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value) : null;
        }

        // Script and style dropped, text inputs shown as [name: value] and buttons as [label], block ends as line breaks.
        static string ToText(string html)
        {
            html = Regex.Replace(html, @"<(script|style)\b.*?</\1\s*>", "", Opt);
            html = Regex.Replace(html, @"<input\b[^>]*>", m => Regex.IsMatch(Attr(m.Value, "type") ?? "text", "^(submit|button)$", RegexOptions.IgnoreCase)
                ? $"[{Attr(m.Value, "value")}]" : Regex.IsMatch(Attr(m.Value, "type") ?? "text", "^(hidden)$", RegexOptions.IgnoreCase) ? ""
                : $"[{Attr(m.Value, "name")}: {Attr(m.Value, "value")}]", Opt);
            html = Regex.Replace(html, @"<br\s*/?>|</(p|div|h\d|tr|li|title|label)\s*>", "\n", Opt);
            var text = WebUtility.HtmlDecode(Regex.Replace(html, @"<[^>]*>", " "));
            return string.Join("\r\n", text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0));
        }
    }
}
