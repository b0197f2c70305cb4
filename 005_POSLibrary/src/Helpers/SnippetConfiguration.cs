/*
 * Holds one static snippet configuration URL, which starts empty.
 */
namespace POSLibrary.Helpers
{
    public class SnippetConfiguration
    {
        public static string SNIPPET_Config_URL = string.Empty;
    }
}
