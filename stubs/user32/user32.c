/*
 * Stand-in for the Windows desktop calls (user32.dll) over X11, for running the project under Mono.
 * Only the functions the code imports. A window handle is an X11 window id; a window's class is its
 * WM_CLASS (class or instance name), its title its WM_NAME. WM_CLOSE becomes a WM_DELETE_WINDOW
 * client message. Built with gcc into User32.dll and user32.dll (copies) by build.sh.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <string.h>
#include <stdint.h>

#define WM_CLOSE 0x0010

static Display *dpy;

static Display *display(void)
{
    if (!dpy) dpy = XOpenDisplay(NULL);
    return dpy;
}

static int class_matches(Window w, const char *cls)
{
    XClassHint hint;
    int ok = 0;
    if (!cls) return 1;
    if (!XGetClassHint(dpy, w, &hint)) return 0;
    ok = (hint.res_class && strcmp(hint.res_class, cls) == 0) || (hint.res_name && strcmp(hint.res_name, cls) == 0);
    if (hint.res_class) XFree(hint.res_class);
    if (hint.res_name) XFree(hint.res_name);
    return ok;
}

static int title_matches(Window w, const char *title)
{
    char *name = NULL;
    int ok;
    if (!title) return 1;
    if (!XFetchName(dpy, w, &name) || !name) return 0;
    ok = strcmp(name, title) == 0;
    XFree(name);
    return ok;
}

/* Children of parent (the root when 0), in stacking order, after the child 'after'. */
static Window find_child(Window parent, Window after, const char *cls, const char *title)
{
    Window root, par, *kids = NULL, found = 0;
    unsigned int n, i;
    int started = after == 0;
    if (!display()) return 0;
    if (!parent) parent = DefaultRootWindow(dpy);
    if (!XQueryTree(dpy, parent, &root, &par, &kids, &n)) return 0;
    for (i = 0; i < n && !found; i++) {
        if (!started) { started = kids[i] == after; continue; }
        if (class_matches(kids[i], cls) && title_matches(kids[i], title)) found = kids[i];
    }
    if (kids) XFree(kids);
    return found;
}

intptr_t FindWindow(const char *cls, const char *title)
{
    return (intptr_t)find_child(0, 0, cls, title);
}

intptr_t FindWindowEx(intptr_t parent, intptr_t after, const char *cls, const char *title)
{
    return (intptr_t)find_child((Window)parent, (Window)after, cls, title);
}

/* The top-level window (a child of the root) that holds w. */
static Window toplevel(Window w)
{
    Window root, par, *kids = NULL;
    unsigned int n;
    while (w && w != PointerRoot) {
        if (!XQueryTree(dpy, w, &root, &par, &kids, &n)) return 0;
        if (kids) XFree(kids);
        if (par == root) return w;
        w = par;
    }
    return 0;
}

intptr_t GetForegroundWindow(void)
{
    Window focus;
    int revert;
    if (!display()) return 0;
    XGetInputFocus(dpy, &focus, &revert);
    if (focus == None || focus == PointerRoot || focus == DefaultRootWindow(dpy)) return 0;
    return (intptr_t)toplevel(focus);
}

intptr_t SetActiveWindow(intptr_t hwnd)
{
    intptr_t previous = GetForegroundWindow();
    if (!display() || !hwnd) return 0;
    XRaiseWindow(dpy, (Window)hwnd);
    XSetInputFocus(dpy, (Window)hwnd, RevertToParent, CurrentTime);
    XSync(dpy, False);
    return previous;
}

int GetWindowText(intptr_t hwnd, char *text, int count)
{
    char *name = NULL;
    int len = 0;
    if (count > 0) text[0] = 0;
    if (!display() || !hwnd || count <= 0) return 0;
    if (XFetchName(dpy, (Window)hwnd, &name) && name) {
        strncpy(text, name, count - 1);
        text[count - 1] = 0;
        len = (int)strlen(text);
        XFree(name);
    }
    return len;
}

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    XEvent ev;
    if (!display() || !hwnd || msg != WM_CLOSE) return 0;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.window = (Window)hwnd;
    ev.xclient.message_type = XInternAtom(dpy, "WM_PROTOCOLS", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = XInternAtom(dpy, "WM_DELETE_WINDOW", False);
    ev.xclient.data.l[1] = CurrentTime;
    XSendEvent(dpy, (Window)hwnd, False, NoEventMask, &ev);
    XSync(dpy, False);
    return 0;
}
