/*
 * Shows one alert page of a calculated cart (the alert's absolute SnippetUrl) the way
 * frmbloyalSnippet shows a snippet page, titled with the alert type (the URL path). It closes when
 * the page navigates to its "/Close" path or the user closes it; nothing is recalculated.
 */
using ralraRix.Helper;

namespace ralraRix
{
    public class frmAlerts : frmbloyalSnippet
    {
        public frmAlerts(CartProcessor processor, string snippetUrl, string alertType)
            : base(snippetUrl, alertType)
        {
        }
    }
}
