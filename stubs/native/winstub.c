/*
 * Stand-in for the Windows API (user32.dll, kernel32.dll, gdi32.dll, shell32.dll) on Linux with X11.
 * winstub.targets builds it into libwinstub.so next to the exe, and the exe config (winstub.exe.config) maps those
 * four libraries here. Keys and windows are read from the X display named by DISPLAY. The picture handed to
 * UpdateLayeredWindow is saved as a PNG frame, frame-<hwnd>.png, with its opacity (0-255) in frame-<hwnd>.alpha,
 * in the folder named by the environment variable WINSTUB_FRAME_DIR (nothing is saved when it is unset).
 */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>
#include <X11/XF86keysym.h>
#include <dlfcn.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <unistd.h>

typedef int BOOL;
typedef uint16_t WCHAR;

/* ---- X display: this library's own connection, one call at a time (GetAsyncKeyState runs on pool threads) ---- */

static pthread_mutex_t x_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static int x_failed;
static int (*prev_handler)(Display *, XErrorEvent *);

static int on_x_error(Display *d, XErrorEvent *e)
{
    /* An error on this library's own connection (say, a window that is gone) only makes the call fail. */
    if (d == dpy)
    {
        x_failed = 1;
        return 0;
    }
    return prev_handler ? prev_handler(d, e) : 0;
}

/* Locks, opens the display on first use, brings the key map up to date and, until x_end, takes the X errors of this
   connection (Xlib has one error handler per process; the one that was there gets every other error). */
static Display *x_begin(void)
{
    XEvent event;

    pthread_mutex_lock(&x_lock);
    if (!dpy)
    {
        dpy = XOpenDisplay(NULL);
    }
    if (dpy)
    {
        x_failed = 0;
        prev_handler = XSetErrorHandler(on_x_error);
        while (XPending(dpy))
        {
            XNextEvent(dpy, &event);
            if (event.type == MappingNotify)
            {
                XRefreshKeyboardMapping(&event.xmapping);
            }
        }
    }
    return dpy;
}

static void x_end(void)
{
    if (dpy)
    {
        XSetErrorHandler(prev_handler);
    }
    pthread_mutex_unlock(&x_lock);
}

/* ---- virtual-key codes ---- */

static const struct
{
    unsigned char vk;
    KeySym sym[3];
} key_table[] =
{
    { 0x08, { XK_BackSpace } }, { 0x09, { XK_Tab, XK_ISO_Left_Tab } }, { 0x0C, { XK_Clear, XK_KP_Begin } },
    { 0x0D, { XK_Return, XK_KP_Enter } }, { 0x10, { XK_Shift_L, XK_Shift_R } },
    { 0x11, { XK_Control_L, XK_Control_R } }, { 0x12, { XK_Alt_L, XK_Alt_R, XK_ISO_Level3_Shift } },
    { 0x13, { XK_Pause } }, { 0x14, { XK_Caps_Lock } }, { 0x1B, { XK_Escape } }, { 0x20, { XK_space } },
    { 0x21, { XK_Prior } }, { 0x22, { XK_Next } }, { 0x23, { XK_End } }, { 0x24, { XK_Home } },
    { 0x25, { XK_Left } }, { 0x26, { XK_Up } }, { 0x27, { XK_Right } }, { 0x28, { XK_Down } },
    { 0x29, { XK_Select } }, { 0x2B, { XK_Execute } }, { 0x2C, { XK_Print } }, { 0x2D, { XK_Insert } },
    { 0x2E, { XK_Delete } }, { 0x2F, { XK_Help } },
    { 0x5B, { XK_Super_L } }, { 0x5C, { XK_Super_R } }, { 0x5D, { XK_Menu } }, { 0x5F, { XF86XK_Sleep } },
    { 0x6A, { XK_KP_Multiply } }, { 0x6B, { XK_KP_Add } }, { 0x6C, { XK_KP_Separator } },
    { 0x6D, { XK_KP_Subtract } }, { 0x6E, { XK_KP_Decimal } }, { 0x6F, { XK_KP_Divide } },
    { 0x90, { XK_Num_Lock } }, { 0x91, { XK_Scroll_Lock } },
    { 0xA0, { XK_Shift_L } }, { 0xA1, { XK_Shift_R } }, { 0xA2, { XK_Control_L } }, { 0xA3, { XK_Control_R } },
    { 0xA4, { XK_Alt_L } }, { 0xA5, { XK_Alt_R, XK_ISO_Level3_Shift } },
    { 0xA6, { XF86XK_Back } }, { 0xA7, { XF86XK_Forward } }, { 0xA8, { XF86XK_Refresh } }, { 0xA9, { XF86XK_Stop } },
    { 0xAA, { XF86XK_Search } }, { 0xAB, { XF86XK_Favorites } }, { 0xAC, { XF86XK_HomePage } },
    { 0xAD, { XF86XK_AudioMute } }, { 0xAE, { XF86XK_AudioLowerVolume } }, { 0xAF, { XF86XK_AudioRaiseVolume } },
    { 0xB0, { XF86XK_AudioNext } }, { 0xB1, { XF86XK_AudioPrev } }, { 0xB2, { XF86XK_AudioStop } },
    { 0xB3, { XF86XK_AudioPlay, XF86XK_AudioPause } }, { 0xB4, { XF86XK_Mail } }, { 0xB5, { XF86XK_AudioMedia } },
    { 0xB6, { XF86XK_MyComputer } }, { 0xB7, { XF86XK_Calculator } },
    { 0xBA, { XK_semicolon } }, { 0xBB, { XK_equal } }, { 0xBC, { XK_comma } }, { 0xBD, { XK_minus } },
    { 0xBE, { XK_period } }, { 0xBF, { XK_slash } }, { 0xC0, { XK_grave } }, { 0xDB, { XK_bracketleft } },
    { 0xDC, { XK_backslash } }, { 0xDD, { XK_bracketright } }, { 0xDE, { XK_apostrophe } }, { 0xE2, { XK_less } },
};

/* The keysyms of a virtual-key code (at most 3); returns how many. */
static int vk_syms(unsigned vk, KeySym *sym)
{
    size_t i;
    sym[0] = sym[1] = sym[2] = NoSymbol;
    if (vk >= '0' && vk <= '9')
    {
        sym[0] = XK_0 + (vk - '0');
    }
    else if (vk >= 'A' && vk <= 'Z')
    {
        sym[0] = XK_a + (vk - 'A');
    }
    else if (vk >= 0x60 && vk <= 0x69)
    {
        sym[0] = XK_KP_0 + (vk - 0x60);
    }
    else if (vk >= 0x70 && vk <= 0x87)
    {
        sym[0] = XK_F1 + (vk - 0x70);
    }
    else
    {
        for (i = 0; i < sizeof key_table / sizeof key_table[0]; i++)
        {
            if (key_table[i].vk == vk)
            {
                memcpy(sym, key_table[i].sym, sizeof key_table[i].sym);
                break;
            }
        }
    }
    return (sym[0] != NoSymbol) + (sym[1] != NoSymbol) + (sym[2] != NoSymbol);
}

/* The first virtual-key code with this keysym (generic modifiers come before the left/right ones). */
static unsigned sym_vk(KeySym target)
{
    KeySym sym[3];
    unsigned vk;
    int i, n;
    for (vk = 1; vk < 256; vk++)
    {
        for (i = 0, n = vk_syms(vk, sym); i < n; i++)
        {
            if (sym[i] == target)
            {
                return vk;
            }
        }
    }
    return 0;
}

/* ---- mouse buttons: core pointer state for buttons 1-5, XInput 2 (libXi, if present) for the side buttons ---- */

typedef struct { int mask_len; unsigned char *mask; } XIButtonState;
typedef struct { int base, latched, locked, effective; } XIModifierState;
static Bool (*xi_query_pointer)(Display *, int, Window, Window *, Window *, double *, double *, double *, double *,
                                XIButtonState *, XIModifierState *, XIModifierState *);
static int xi_pointer = -1;

static int button_down(Display *d, int button)
{
    Window root, child;
    int rx, ry, wx, wy, down = 0;
    unsigned mask;
    double f[4];
    XIButtonState buttons;
    XIModifierState mods, group;

    if (button <= 5)
    {
        XQueryPointer(d, DefaultRootWindow(d), &root, &child, &rx, &ry, &wx, &wy, &mask);
        return (mask & (Button1Mask << (button - 1))) != 0;
    }
    if (xi_pointer == -1)
    {
        void *xi = dlopen("libXi.so.6", RTLD_NOW);
        Status (*query_version)(Display *, int *, int *) = xi ? dlsym(xi, "XIQueryVersion") : NULL;
        Bool (*client_pointer)(Display *, Window, int *) = xi ? dlsym(xi, "XIGetClientPointer") : NULL;
        int major = 2, minor = 0;
        xi_query_pointer = xi ? dlsym(xi, "XIQueryPointer") : NULL;
        xi_pointer = -2;
        if (query_version && client_pointer && xi_query_pointer && query_version(d, &major, &minor) == Success)
        {
            client_pointer(d, None, &xi_pointer);
        }
    }
    if (xi_pointer >= 0 && xi_query_pointer(d, xi_pointer, DefaultRootWindow(d), &root, &child, &f[0], &f[1], &f[2],
                                            &f[3], &buttons, &mods, &group))
    {
        down = button < buttons.mask_len * 8 && (buttons.mask[button >> 3] & (1 << (button & 7)));
        XFree(buttons.mask);
    }
    return down;
}

/* High bit set while the key or mouse button is down. */
short GetAsyncKeyState(int vk)
{
    static const int buttons[7] = { 0, 1, 3, 0, 2, 8, 9 };
    KeySym sym[3];
    char keys[32];
    int i, n, down = 0;
    Display *d;

    if ((d = x_begin()))
    {
        if (vk >= 1 && vk <= 6 && buttons[vk])
        {
            down = button_down(d, buttons[vk]);
        }
        else if ((n = vk_syms((unsigned)vk, sym)) > 0)
        {
            XQueryKeymap(d, keys);
            for (i = 0; i < n; i++)
            {
                KeyCode kc = XKeysymToKeycode(d, sym[i]);
                down |= kc && (keys[kc >> 3] & (1 << (kc & 7)));
            }
        }
    }
    x_end();
    return down ? (short)0x8000 : 0;
}

/* Type 0: virtual key to scan code; type 1: scan code to virtual key. A scan code is the X keycode less 8 (the
   Linux kernel's key number, which is the PC scan code for the main block). */
uint32_t MapVirtualKeyEx(uint32_t code, uint32_t type, void *hkl)
{
    KeySym sym[3];
    KeyCode kc;
    uint32_t result = 0;
    Display *d;

    if ((d = x_begin()))
    {
        if (type == 0 && vk_syms(code, sym) && (kc = XKeysymToKeycode(d, sym[0])) >= 8)
        {
            result = kc - 8;
        }
        else if (type == 1 && code > 0 && code < 248)
        {
            result = sym_vk(XkbKeycodeToKeysym(d, (KeyCode)(code + 8), 0, 0));
        }
    }
    x_end();
    return result;
}

uint32_t MapVirtualKey(uint32_t code, uint32_t type)
{
    return MapVirtualKeyEx(code, type, NULL);
}

/* The active X keyboard group stands for the layout (numbered from 1, so it is never null). */
void *GetKeyboardLayout(uint32_t thread)
{
    XkbStateRec state;
    uintptr_t layout = 0;
    Display *d;

    if ((d = x_begin()) && XkbGetState(d, XkbUseCoreKbd, &state) == Success)
    {
        layout = state.group + 1;
    }
    x_end();
    return (void *)layout;
}

/* ---- windows: an HWND is an X window id ---- */

/* The ancestor of w that is a child of the root, or None. */
static Window top_level(Display *d, Window w)
{
    Window root, parent, *children;
    unsigned n;
    while (XQueryTree(d, w, &root, &parent, &children, &n))
    {
        if (children)
        {
            XFree(children);
        }
        if (parent == root)
        {
            return w;
        }
        if (parent == None)
        {
            break;
        }
        w = parent;
    }
    return None;
}

static int has_property(Display *d, Window w, Atom name)
{
    Atom type = None;
    int format;
    unsigned long count, after;
    unsigned char *data = NULL;
    XGetWindowProperty(d, w, name, 0, 0, False, AnyPropertyType, &type, &format, &count, &after, &data);
    if (data)
    {
        XFree(data);
    }
    return type != None;
}

/* Below a window manager's frame, the application's window is the one with WM_STATE. */
static Window client_window(Display *d, Window w, Atom wm_state)
{
    Window root, parent, *children, found = None;
    unsigned i, n;
    if (has_property(d, w, wm_state))
    {
        return w;
    }
    if (XQueryTree(d, w, &root, &parent, &children, &n) && children)
    {
        for (i = 0; i < n && found == None; i++)
        {
            found = client_window(d, children[i], wm_state);
        }
        XFree(children);
    }
    return found;
}

static Window foreground(Display *d)
{
    Window w = None, root, top, client;
    int revert, x, y;
    unsigned mask;

    XGetInputFocus(d, &w, &revert);
    if (w == PointerRoot)
    {
        XQueryPointer(d, DefaultRootWindow(d), &root, &w, &x, &y, &x, &y, &mask);
    }
    if (w == None || (top = top_level(d, w)) == None)
    {
        return None;
    }
    client = client_window(d, top, XInternAtom(d, "WM_STATE", False));
    return client != None ? client : top;
}

/* _NET_WM_PID of the window or of its nearest ancestor that has one; 0 when none does. */
static long window_pid(Display *d, Window w)
{
    Atom net_wm_pid = XInternAtom(d, "_NET_WM_PID", False), type;
    Window root, parent, *children;
    int format;
    unsigned n;
    unsigned long count, after;
    unsigned char *data;
    long pid = 0;

    while (w != None && !pid)
    {
        data = NULL;
        if (XGetWindowProperty(d, w, net_wm_pid, 0, 1, False, XA_CARDINAL, &type, &format, &count, &after, &data)
            == Success && data && count == 1)
        {
            pid = *(long *)data;
        }
        if (data)
        {
            XFree(data);
        }
        if (!XQueryTree(d, w, &root, &parent, &children, &n))
        {
            break;
        }
        if (children)
        {
            XFree(children);
        }
        w = parent;
    }
    return pid;
}

/* Raises the window's top level and gives the window the input focus. */
static BOOL activate(Display *d, Window w)
{
    Window top = top_level(d, w);
    x_failed = top == None;
    if (!x_failed)
    {
        XRaiseWindow(d, top);
        XSetInputFocus(d, w, RevertToParent, CurrentTime);
        XSync(d, False);
    }
    return !x_failed;
}

void *GetForegroundWindow(void)
{
    Window w = None;
    Display *d;

    if ((d = x_begin()))
    {
        w = foreground(d);
    }
    x_end();
    return (void *)w;
}

BOOL SetForegroundWindow(void *hwnd)
{
    BOOL ok = 0;
    Display *d;

    if ((d = x_begin()))
    {
        ok = activate(d, (Window)hwnd);
    }
    x_end();
    return ok;
}

/* Returns the window that was active before, or null on failure. */
void *SetActiveWindow(void *hwnd)
{
    Window previous = None;
    Display *d;

    if ((d = x_begin()))
    {
        previous = foreground(d);
        if (!activate(d, (Window)hwnd))
        {
            previous = None;
        }
    }
    x_end();
    return (void *)previous;
}

/* RECT: left, top, right, bottom in root coordinates, border included. */
BOOL GetWindowRect(void *hwnd, int32_t *rect)
{
    Window root, child;
    int x, y;
    unsigned w, h, border, depth;
    BOOL ok = 0;
    Display *d;

    if ((d = x_begin()) && XGetGeometry(d, (Window)hwnd, &root, &x, &y, &w, &h, &border, &depth)
        && XTranslateCoordinates(d, (Window)hwnd, root, 0, 0, &x, &y, &child))
    {
        rect[0] = x - (int)border;
        rect[1] = y - (int)border;
        rect[2] = x + (int)(w + border);
        rect[3] = y + (int)(h + border);
        ok = 1;
    }
    x_end();
    return ok;
}

/* The class part of WM_CLASS. Mono passes a CharSet.Auto StringBuilder as UTF-8 off Windows. Returns the length. */
int GetClassName(void *hwnd, char *name, int count)
{
    XClassHint hint = { NULL, NULL };
    int length = 0;
    Display *d;

    if ((d = x_begin()) && count > 0 && XGetClassHint(d, (Window)hwnd, &hint) && hint.res_class)
    {
        length = (int)strlen(hint.res_class);
        if (length >= count)
        {
            length = count - 1;
        }
        memcpy(name, hint.res_class, length);
        name[length] = 0;
    }
    if (hint.res_name)
    {
        XFree(hint.res_name);
    }
    if (hint.res_class)
    {
        XFree(hint.res_class);
    }
    x_end();
    return length;
}

/* The process from _NET_WM_PID; the thread is that process's main thread, whose Linux id is the pid. */
uint32_t GetWindowThreadProcessId(void *hwnd, uint32_t *process_id)
{
    long pid = 0;
    Display *d;

    if ((d = x_begin()))
    {
        pid = window_pid(d, (Window)hwnd);
    }
    x_end();
    if (process_id)
    {
        *process_id = (uint32_t)pid;
    }
    return (uint32_t)pid;
}

uint32_t GetCurrentThreadId(void)
{
    return (uint32_t)syscall(SYS_gettid);
}

/* X keeps no input state per thread, so there is nothing to join. */
BOOL AttachThreadInput(uint32_t attach, uint32_t attach_to, BOOL do_attach)
{
    return 1;
}

/* ---- window longs: kept per (window, index) ---- */

static pthread_mutex_t table_lock = PTHREAD_MUTEX_INITIALIZER;
static struct
{
    void *hwnd;
    int index;
    uint32_t value;
} longs[256];
static int long_count;

static int find_long(void *hwnd, int index)
{
    int i;
    for (i = 0; i < long_count; i++)
    {
        if (longs[i].hwnd == hwnd && longs[i].index == index)
        {
            return i;
        }
    }
    return -1;
}

uint32_t GetWindowLong(void *hwnd, int index)
{
    int i;
    uint32_t value;

    pthread_mutex_lock(&table_lock);
    i = find_long(hwnd, index);
    value = i >= 0 ? longs[i].value : 0;
    pthread_mutex_unlock(&table_lock);
    return value;
}

/* Returns the previous value. */
int32_t SetWindowLong(void *hwnd, int index, uint32_t value)
{
    int i;
    uint32_t previous = 0;

    pthread_mutex_lock(&table_lock);
    i = find_long(hwnd, index);
    if (i < 0 && long_count < 256)
    {
        i = long_count++;
        longs[i].hwnd = hwnd;
        longs[i].index = index;
        longs[i].value = 0;
    }
    if (i >= 0)
    {
        previous = longs[i].value;
        longs[i].value = value;
    }
    pthread_mutex_unlock(&table_lock);
    return (int32_t)previous;
}

/* ---- device contexts, bitmaps and the layered-window frame ---- */

/* Under Mono an HBITMAP from Bitmap.GetHbitmap is a libgdiplus image. */
static int (*gdip_save)(void *image, const WCHAR *file, const void *encoder, const void *parameters);
static int (*gdip_dispose)(void *image);
static const struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } png_encoder =
{
    0x557CF406, 0x1A04, 0x11D3, { 0x9A, 0x73, 0x00, 0x00, 0xF8, 0x1E, 0xF3, 0x2E }
};

/* A DC handle is the address of its slot; a new memory DC holds the stock bitmap, as on Windows. */
static struct
{
    int used, memory;
    void *selected;
} dcs[64];
static char stock_bitmap;
/* Images selected into a memory DC and not yet deleted: the only objects DeleteObject disposes. */
static void *images[64];

static int gdiplus(void)
{
    void *lib;
    if (!gdip_save && (lib = dlopen("libgdiplus.so.0", RTLD_NOW)))
    {
        gdip_dispose = dlsym(lib, "GdipDisposeImage");
        gdip_save = dlsym(lib, "GdipSaveImageToFile");
    }
    return gdip_save && gdip_dispose;
}

static int dc_slot(void *hdc)
{
    uintptr_t offset = (uintptr_t)hdc - (uintptr_t)dcs;
    int i = (int)(offset / sizeof dcs[0]);
    return offset % sizeof dcs[0] == 0 && offset < sizeof dcs && dcs[i].used ? i : -1;
}

static void *new_dc(int memory)
{
    int i;
    void *hdc = NULL;

    pthread_mutex_lock(&table_lock);
    for (i = 0; i < 64 && !hdc; i++)
    {
        if (!dcs[i].used)
        {
            dcs[i].used = 1;
            dcs[i].memory = memory;
            dcs[i].selected = memory ? &stock_bitmap : NULL;
            hdc = &dcs[i];
        }
    }
    pthread_mutex_unlock(&table_lock);
    return hdc;
}

static BOOL free_dc(void *hdc)
{
    int i;

    pthread_mutex_lock(&table_lock);
    if ((i = dc_slot(hdc)) >= 0)
    {
        dcs[i].used = 0;
    }
    pthread_mutex_unlock(&table_lock);
    return i >= 0;
}

static int image_slot(void *image)
{
    int i;
    for (i = 0; i < 64; i++)
    {
        if (images[i] == image)
        {
            return i;
        }
    }
    return -1;
}

void *GetDC(void *hwnd)
{
    return new_dc(0);
}

int ReleaseDC(void *hwnd, void *hdc)
{
    return free_dc(hdc);
}

void *CreateCompatibleDC(void *hdc)
{
    return new_dc(1);
}

BOOL DeleteDC(void *hdc)
{
    return free_dc(hdc);
}

/* Puts a bitmap into a memory DC and returns the one it held. */
void *SelectObject(void *hdc, void *object)
{
    int i;
    void *previous = NULL;

    pthread_mutex_lock(&table_lock);
    if ((i = dc_slot(hdc)) >= 0 && dcs[i].memory && object)
    {
        previous = dcs[i].selected;
        dcs[i].selected = object;
        if (object != &stock_bitmap && image_slot(object) < 0 && (i = image_slot(NULL)) >= 0)
        {
            images[i] = object;
        }
    }
    pthread_mutex_unlock(&table_lock);
    return previous;
}

/* Disposes an image that was selected into a DC, once no DC holds it any more. */
BOOL DeleteObject(void *object)
{
    int i, held = 0, slot;

    pthread_mutex_lock(&table_lock);
    for (i = 0; i < 64; i++)
    {
        held |= dcs[i].used && dcs[i].selected == object;
    }
    if (object && (slot = image_slot(object)) >= 0 && !held && gdiplus())
    {
        gdip_dispose(object);
        images[slot] = NULL;
    }
    else
    {
        slot = -1;
    }
    pthread_mutex_unlock(&table_lock);
    return slot >= 0;
}

static void to_utf16(const char *text, WCHAR *out, size_t size)
{
    const unsigned char *p = (const unsigned char *)text;
    size_t n = 0;
    while (*p && n + 2 < size)
    {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
        {
            c &= 0x3F >> more;
        }
        while (more-- > 0 && (*p & 0xC0) == 0x80)
        {
            c = (c << 6) | (*p++ & 0x3F);
        }
        if (c >= 0x10000)
        {
            c -= 0x10000;
            out[n++] = (WCHAR)(0xD800 | (c >> 10));
            c = 0xDC00 | (c & 0x3FF);
        }
        out[n++] = (WCHAR)c;
    }
    out[n] = 0;
}

/* Saves the picture selected into hdc_src as <WINSTUB_FRAME_DIR>/frame-<hwnd>.png and the opacity (0-255) as
   frame-<hwnd>.alpha; each is written under a temporary name and renamed, so a reader never sees half a file. */
BOOL UpdateLayeredWindow(void *hwnd, void *hdc_dst, void *dst_point, void *size, void *hdc_src, void *src_point,
                         uint32_t key, const uint8_t *blend, uint32_t flags)
{
    const char *dir = getenv("WINSTUB_FRAME_DIR");
    char path[PATH_MAX], temp[PATH_MAX + 8];
    WCHAR wide[PATH_MAX + 8];
    FILE *file;
    int i;
    void *image;

    pthread_mutex_lock(&table_lock);
    image = (i = dc_slot(hdc_src)) >= 0 ? dcs[i].selected : NULL;
    if (dir && *dir && image && image_slot(image) >= 0 && gdiplus())
    {
        mkdir(dir, 0777);
        snprintf(path, sizeof path, "%s/frame-%lld.png", dir, (long long)(intptr_t)hwnd);
        snprintf(temp, sizeof temp, "%s.tmp", path);
        to_utf16(temp, wide, sizeof wide / sizeof wide[0]);
        if (gdip_save(image, wide, &png_encoder, NULL) == 0)
        {
            rename(temp, path);
        }
        snprintf(path, sizeof path, "%s/frame-%lld.alpha", dir, (long long)(intptr_t)hwnd);
        snprintf(temp, sizeof temp, "%s.tmp", path);
        if ((file = fopen(temp, "w")))
        {
            /* 2 is ULW_ALPHA; without it the blend function is not used. */
            fprintf(file, "%d\n", (flags & 2) && blend ? blend[2] : 255);
            fclose(file);
            rename(temp, path);
        }
    }
    pthread_mutex_unlock(&table_lock);
    return 1;
}

/* ---- icons and processes ---- */

/* No icons are extracted here: both handles come back null and the count is 0. */
int ExtractIconExW(const WCHAR *file, int index, void **large, void **small, int count)
{
    if (large)
    {
        *large = NULL;
    }
    if (small)
    {
        *small = NULL;
    }
    return 0;
}

/* No icon handle is ever handed out, so none can be destroyed. */
BOOL DestroyIcon(void *icon)
{
    return 0;
}

/* Under Mono a process handle points to Mono's handle record (Mono 6: type, reference count, two flags, a mutex, a
   condition, then the process data, which starts with the pid); -1 is the current process. */
struct mono_handle
{
    int type;
    unsigned ref;
    int signalled, in_use;
    pthread_mutex_t mutex;
    pthread_cond_t cond;
    void *specific;
};

static pid_t handle_pid(void *process)
{
    const struct mono_handle *handle = process;
    if (process == (void *)-1)
    {
        return getpid();
    }
    /* 4 is Mono's process handle type. */
    return handle && handle->type == 4 && handle->specific ? *(const pid_t *)handle->specific : 0;
}

/* The executable path from /proc/<pid>/exe, as UTF-8 (the ANSI StringBuilder under Mono). *size is the buffer's
   length on entry and the path's length on return. */
BOOL QueryFullProcessImageName(void *process, uint32_t flags, char *name, uint32_t *size)
{
    char link[32], path[PATH_MAX];
    pid_t pid = handle_pid(process);
    ssize_t length;

    snprintf(link, sizeof link, "/proc/%d/exe", (int)pid);
    if (pid <= 0 || (length = readlink(link, path, sizeof path)) < 0 || (uint32_t)length >= *size)
    {
        return 0;
    }
    memcpy(name, path, length);
    name[length] = 0;
    *size = (uint32_t)length;
    return 1;
}
