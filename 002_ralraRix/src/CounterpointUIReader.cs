using System;
using System.Diagnostics;
using System.Windows.Automation;

namespace ralraRix
{
    /// <summary>
    /// Reads the live Station/Store from the Counterpoint window's
    /// "Station: <STA_ID>" "Store: <STR_ID>" label row via UI Automation.
    /// </summary>
    public static class CounterpointUIReader
    {
        private const string StationLabel     = "Station:";
        private const string StoreLabel       = "Store:";
        private const string StationPlaceholder = "STA_ID";
        private const string StorePlaceholder   = "STR_ID";

        /// <summary>
        /// Polls for the window then reads the values, for up to timeoutMs.
        /// Returns true only when both values are obtained.
        /// </summary>
        /// <param name="deviceCode">Station (STA_ID).</param>
        /// <param name="storeCode">Store (STR_ID).</param>
        /// <param name="timeoutMs">Total time budget for the retry loop.</param>
        public static bool TryReadStation(out string deviceCode, out string storeCode, int timeoutMs = 8000)
        {
            deviceCode = null;
            storeCode = null;

            Stopwatch sw = Stopwatch.StartNew();
            // The do/while always makes at least one attempt, even when timeoutMs is zero or
            // negative.
            do
            {
                try
                {
                    IntPtr cp = KeyStrokeHelper.FindCounterPoint();
                    // Both codes must read successfully in the same pass; a partial read falls
                    // through to the sleep and retries.
                    if (!cp.Equals(IntPtr.Zero) && TryReadFromWindow(cp, out deviceCode, out storeCode))
                        return true;
                }
                catch { /* best effort, retry */ }

                // With the default 8000 ms budget this allows roughly 30 attempts, fewer when each
                // read is slow.
                System.Threading.Thread.Sleep(250);
            }
            while (sw.ElapsedMilliseconds < timeoutMs);

            return false;
        }

        private static bool TryReadFromWindow(IntPtr hwnd, out string deviceCode, out string storeCode)
        {
            deviceCode = null;
            storeCode = null;

            AutomationElement window = AutomationElement.FromHandle(hwnd);
            TreeWalker walker = TreeWalker.ControlViewWalker;

            string station = ReadValueAfterLabel(window, walker, StationLabel, StationPlaceholder);
            string store   = ReadValueAfterLabel(window, walker, StoreLabel, StorePlaceholder);

            // A null or empty value covers both a missing label and a placeholder, so neither out
            // value is set unless both are real.
            if (string.IsNullOrEmpty(station) || string.IsNullOrEmpty(store))
                return false;

            deviceCode = station;
            storeCode = store;
            return true;
        }

        // Finds the element whose Name is the label (e.g. "Station:"), then
        // looks at the siblings of the label and of a few of its ancestors
        // for a value element (e.g. "STA_ID" or a real code) sitting beside it.
        private static string ReadValueAfterLabel(AutomationElement root, TreeWalker walker,
            string label, string placeholder)
        {
            Condition cond = new PropertyCondition(AutomationElement.NameProperty, label);
            AutomationElement labelEl = root.FindFirst(TreeScope.Descendants, cond);
            if (labelEl == null) return null;

            AutomationElement container = labelEl;
            // Climbs at most four levels: the label itself first, then up to three ancestors, so a
            // value held in a neighbouring cell or row container is still found beside the label.
            for (int up = 0; up < 4 && container != null; container = walker.GetParent(container), up++)
            {
                AutomationElement sibling = walker.GetNextSibling(container);
                while (sibling != null)
                {
                    string text = CellText(sibling, walker);
                    // The first sibling with any text decides the result; a placeholder there
                    // returns null rather than searching further siblings or ancestors.
                    if (!string.IsNullOrEmpty(text) && text != label)
                    {
                        // A placeholder means the window has not filled in the real code yet, so
                        // it is treated as not found and the caller keeps polling.
                        return text.Equals(placeholder, StringComparison.OrdinalIgnoreCase)
                            ? null
                            : text;
                    }

                    sibling = walker.GetNextSibling(sibling);
                }
            }

            return null;
        }

        // The value can sit directly in the grid cell's Name, or one level
        // down (a Value/Text or TextBox child). Check the cell first, then
        // its immediate descendants for a non-empty Name.
        private static string CellText(AutomationElement cell, TreeWalker walker)
        {
            if (cell == null) return null;

            string direct = SafeName(cell);
            if (!string.IsNullOrWhiteSpace(direct)) return direct.Trim();

            return FirstNonEmptyDescendant(cell, walker, 0);
        }

        private static string FirstNonEmptyDescendant(AutomationElement el, TreeWalker walker, int depth)
        {
            // Recursion stops past depth 4, so text nested more than five levels below the cell is
            // ignored.
            if (el == null || depth > 4) return null;

            AutomationElement child = walker.GetFirstChild(el);
            while (child != null)
            {
                string name = SafeName(child);
                if (!string.IsNullOrWhiteSpace(name)) return name.Trim();

                string nested = FirstNonEmptyDescendant(child, walker, depth + 1);
                if (!string.IsNullOrWhiteSpace(nested)) return nested;

                child = walker.GetNextSibling(child);
            }

            return null;
        }

        private static string SafeName(AutomationElement el)
        {
            // The element can disappear between lookup and reading its Name, which throws; null
            // lets the search move on.
            try { return el.Current.Name; }
            catch { return null; }
        }
    }
}
