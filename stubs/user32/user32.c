/*
 * Stand-in for the Windows desktop calls (user32.dll) over X11, for running the project under Mono.
 * Only the functions the code imports. A window handle is an X11 window id; a window's class is its
 * WM_CLASS (class or instance name), its title its WM_NAME. WM_CLOSE becomes a WM_DELETE_WINDOW
 * client message. A window's thread and process id are its _NET_WM_PID. Keystrokes (keybd_event)
 * go to the focused window through XTest. The foreground window is the top-level window holding the
 * focus. When the window holding it closes, X (with no window manager) leaves the focus on no window,
 * while Windows gives it back to the window that had it before (a dialog's owner, the register): so
 * GetForegroundWindow, finding the focus on no window, gives it back to the window it last found in
 * front, if that is still shown. Built with gcc into User32.dll and user32.dll (copies) by build.sh.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>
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

static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

/* Raises and focuses the window, ignoring the errors of a window closed meanwhile. */
static void raise_and_focus(Window w)
{
    int (*previous)(Display *, XErrorEvent *) = XSetErrorHandler(ignore_error);
    XRaiseWindow(dpy, w);
    XSetInputFocus(dpy, w, RevertToParent, CurrentTime);
    XSync(dpy, False);
    XSetErrorHandler(previous);
}

int IsWindowVisible(intptr_t hwnd);

/* The window last found in front. */
static Window front;

/* The focused window, or 0 when the focus is on no window. */
static Window focused(void)
{
    Window focus;
    int revert;
    XGetInputFocus(dpy, &focus, &revert);
    return focus == None || focus == PointerRoot || focus == DefaultRootWindow(dpy) ? 0 : focus;
}

intptr_t GetForegroundWindow(void)
{
    Window focus;
    if (!display()) return 0;
    if (!(focus = focused()) && front && IsWindowVisible((intptr_t)front)) {
        raise_and_focus(front);
        focus = focused();
    }
    return focus ? (intptr_t)(front = toplevel(focus)) : 0;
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

typedef int (*enum_proc)(intptr_t hwnd, intptr_t lparam);

/* Top-level windows, topmost first, until the callback returns 0. */
int EnumWindows(enum_proc proc, intptr_t lparam)
{
    Window root, par, *kids = NULL;
    unsigned int n;
    int i;
    if (!display() || !XQueryTree(dpy, DefaultRootWindow(dpy), &root, &par, &kids, &n)) return 0;
    for (i = (int)n - 1; i >= 0; i--)
        if (!proc((intptr_t)kids[i], lparam)) break;
    if (kids) XFree(kids);
    return 1;
}

/* The window's _NET_WM_PID, returned as its thread id (a process's main thread) and its process id. */
uint32_t GetWindowThreadProcessId(intptr_t hwnd, uint32_t *pid)
{
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *data = NULL;
    uint32_t id = 0;
    if (display() && hwnd && XGetWindowProperty(dpy, (Window)hwnd, XInternAtom(dpy, "_NET_WM_PID", False), 0, 1, False,
            XA_CARDINAL, &type, &format, &count, &after, &data) == Success && data) {
        if (count == 1) id = (uint32_t)*(unsigned long *)data;
        XFree(data);
    }
    if (pid) *pid = id;
    return id;
}

/* X11 has no per-thread input queues: the pairs attached are only recorded, so a detach must match an attach. */
static uint32_t attached[16][2];

int AttachThreadInput(uint32_t from, uint32_t to, int attach)
{
    int i, free_slot = -1;
    if (!from || !to || from == to) return 0;
    for (i = 0; i < 16; i++) {
        if (attached[i][0] == from && attached[i][1] == to) {
            if (!attach) attached[i][0] = attached[i][1] = 0;
            return 1;
        }
        if (!attached[i][0] && free_slot < 0) free_slot = i;
    }
    if (!attach || free_slot < 0) return 0;
    attached[free_slot][0] = from;
    attached[free_slot][1] = to;
    return 1;
}

/* Raises and focuses the window; nonzero when it holds the focus afterwards. */
int SetForegroundWindow(intptr_t hwnd)
{
    if (!display() || !hwnd) return 0;
    raise_and_focus((Window)hwnd);
    return GetForegroundWindow() == hwnd;
}

typedef struct { int32_t left, top, right, bottom; } RECT;

int GetWindowRect(intptr_t hwnd, RECT *rect)
{
    XWindowAttributes a;
    Window child;
    int x, y, ok;
    int (*previous)(Display *, XErrorEvent *);
    if (!display() || !hwnd) return 0;
    previous = XSetErrorHandler(ignore_error);
    ok = XGetWindowAttributes(dpy, (Window)hwnd, &a)
        && XTranslateCoordinates(dpy, (Window)hwnd, DefaultRootWindow(dpy), 0, 0, &x, &y, &child);
    XSetErrorHandler(previous);
    if (!ok) return 0;
    rect->left = x; rect->top = y; rect->right = x + a.width; rect->bottom = y + a.height;
    return 1;
}

static KeySym vk_keysym(unsigned char vk)
{
    switch (vk) {
    case 0x08: return XK_BackSpace;  case 0x09: return XK_Tab;     case 0x0D: return XK_Return;
    case 0x10: return XK_Shift_L;    case 0x11: return XK_Control_L; case 0x12: return XK_Alt_L;
    case 0x1B: return XK_Escape;     case 0x20: return XK_space;   case 0x21: return XK_Prior;
    case 0x22: return XK_Next;       case 0x23: return XK_End;     case 0x24: return XK_Home;
    case 0x25: return XK_Left;       case 0x26: return XK_Up;      case 0x27: return XK_Right;
    case 0x28: return XK_Down;       case 0x2D: return XK_Insert;  case 0x2E: return XK_Delete;
    }
    if (vk >= 0x30 && vk <= 0x39) return XK_0 + (vk - 0x30);
    if (vk >= 0x41 && vk <= 0x5A) return XK_a + (vk - 0x41);
    if (vk >= 0x70 && vk <= 0x87) return XK_F1 + (vk - 0x70);
    return NoSymbol;
}

#define KEYEVENTF_KEYUP 0x0002

/* Presses or releases the key of a virtual-key code; XTest delivers it to the focused window. */
void keybd_event(unsigned char vk, unsigned char scan, uint32_t flags, uintptr_t extra)
{
    KeySym sym = vk_keysym(vk);
    KeyCode code;
    if (!display() || sym == NoSymbol || !(code = XKeysymToKeycode(dpy, sym))) return;
    XTestFakeKeyEvent(dpy, code, !(flags & KEYEVENTF_KEYUP), CurrentTime);
    XFlush(dpy);
}

int IsWindowVisible(intptr_t hwnd)
{
    XWindowAttributes a;
    int ok, (*previous)(Display *, XErrorEvent *);
    if (!display() || !hwnd) return 0;
    previous = XSetErrorHandler(ignore_error);
    ok = XGetWindowAttributes(dpy, (Window)hwnd, &a);
    XSetErrorHandler(previous);
    return ok && a.map_state == IsViewable;
}
