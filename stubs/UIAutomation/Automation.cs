/*
 * Stand-in for UI Automation (UIAutomationClient/UIAutomationTypes, System.Windows.Automation),
 * which Mono lacks. Only the members the connector calls. A window's element is named by its title,
 * read through user32 (the user32 stand-in under X11), and its children are the title's words, so a
 * register window titled "... Station: 1 Store: MAIN" holds the labels and the values beside them.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Windows.Automation
{
    /// <summary>
    /// Builds a two-level element tree from a window title read through user32. FromHandle makes
    /// the window element and one child for each whitespace-separated word. FindFirst searches that
    /// tree by name only, and TreeWalker moves between parent, first child and next sibling.
    /// </summary>
    [Flags]
    public enum TreeScope { Element = 1, Children = 2, Descendants = 4, Subtree = 7 }

    public class AutomationProperty
    {
        internal AutomationProperty() { }
    }

    public abstract class Condition
    {
        internal abstract bool Matches(AutomationElement element);
    }

    public class PropertyCondition : Condition
    {
        public PropertyCondition(AutomationProperty property, object value)
        {
            Property = property;
            Value = value;
        }

        public AutomationProperty Property { get; }

        public object Value { get; }

        internal override bool Matches(AutomationElement element) =>
            Property == AutomationElement.NameProperty && Equals(element.Current.Name, Value);
    }

    public sealed class AutomationElement
    {
        public static readonly AutomationProperty NameProperty = new AutomationProperty();

        internal readonly AutomationElement Parent;
        internal readonly List<AutomationElement> Children = new List<AutomationElement>();
        private readonly string _name;

        private AutomationElement(AutomationElement parent, string name)
        {
            Parent = parent;
            _name = name;
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        public static AutomationElement FromHandle(IntPtr hwnd)
        {
            var title = new StringBuilder(1024);
            if (hwnd == IntPtr.Zero || GetWindowText(hwnd, title, title.Capacity) == 0)
                throw new ElementNotAvailableException();
            var window = new AutomationElement(null, title.ToString());
            foreach (string word in window._name.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                window.Children.Add(new AutomationElement(window, word));
            return window;
        }

        public AutomationElementInformation Current => new AutomationElementInformation(_name);

        public AutomationElement FindFirst(TreeScope scope, Condition condition)
        {
            if ((scope & TreeScope.Element) != 0 && condition.Matches(this))
                return this;
            foreach (var child in Children)
            {
                var found = (scope & TreeScope.Descendants) != 0 ? child.FindFirst(TreeScope.Subtree, condition)
                    : (scope & TreeScope.Children) != 0 && condition.Matches(child) ? child : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        public struct AutomationElementInformation
        {
            internal AutomationElementInformation(string name) { Name = name; }

            public string Name { get; }
        }
    }

    public sealed class TreeWalker
    {
        public static readonly TreeWalker ControlViewWalker = new TreeWalker();

        /// <summary>
        /// For a window element this gives null, unlike UI Automation, where a top-level window's
        /// parent is the desktop root element.
        /// </summary>
        public AutomationElement GetParent(AutomationElement element) => element.Parent;

        public AutomationElement GetFirstChild(AutomationElement element) =>
            element.Children.Count > 0 ? element.Children[0] : null;

        public AutomationElement GetNextSibling(AutomationElement element)
        {
            var siblings = element.Parent?.Children;
            int index = siblings?.IndexOf(element) ?? -1;
            return index >= 0 && index + 1 < siblings.Count ? siblings[index + 1] : null;
        }
    }

    public class ElementNotAvailableException : InvalidOperationException
    {
    }
}
