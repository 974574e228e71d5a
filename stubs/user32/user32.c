/*
 * Stand-in for the user32.dll and winmm.dll entry points the project calls
 * (GetCursorPos, RegisterHotKey, UnregisterHotKey, PostMessage, PlaySound),
 * for running under Mono on Linux with X11. Built with
 * ../common/monomsg.c into libuser32stub.so; Mono finds it through a
 * <dllmap> in the assembly's .dll.config.
 */
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include "../common/monomsg.h"

typedef struct {
    int32_t x;
    int32_t y;
} POINT;

#define MOD_ALT     0x0001
#define MOD_CONTROL 0x0002
#define MOD_SHIFT   0x0004
#define MOD_WIN     0x0008

#define WM_HOTKEY 0x0312

#define ERROR_INVALID_PARAMETER         87
#define ERROR_HOTKEY_ALREADY_REGISTERED 1409
#define ERROR_HOTKEY_NOT_REGISTERED     1419
#define ERROR_NO_DISPLAY                31   /* ERROR_GEN_FAILURE */

#define MAX_HOTKEYS 64

struct hotkey {
    int used;
    void *hwnd;
    int id;
    unsigned int vk;
    unsigned int mods;      /* MOD_* bits */
    KeyCode keycode;
    unsigned int xmods;     /* X modifier mask */
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static int thread_started;
static struct hotkey hotkeys[MAX_HOTKEYS];
static int grab_failed;

/* The modifiers that must not matter: CapsLock and NumLock (Mod2 on the
   usual keyboard mappings). */
static const unsigned int ignored_mods[4] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };
#define RELEVANT_MODS (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)

/* Open the library's own connection once. Call with lock held. */
static Display *display(void)
{
    if (!dpy) {
        XInitThreads();
        dpy = XOpenDisplay(NULL);
    }
    return dpy;
}

/* ---- cursor ---- */

int GetCursorPos(POINT *pt)
{
    Window root, child;
    int rx, ry, wx, wy;
    unsigned int mask;
    int ok = 0;

    if (!pt)
        return 0;
    pthread_mutex_lock(&lock);
    if (display() && XQueryPointer(dpy, DefaultRootWindow(dpy), &root, &child,
                                   &rx, &ry, &wx, &wy, &mask)) {
        pt->x = rx;
        pt->y = ry;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    if (!ok)
        errno = ERROR_NO_DISPLAY;
    return ok;
}

/* ---- hot keys ---- */

static KeySym vk_to_keysym(unsigned int vk)
{
    if (vk >= 0x70 && vk <= 0x87)               /* F1..F24 */
        return XK_F1 + (vk - 0x70);
    if (vk >= '0' && vk <= '9')
        return XK_0 + (vk - '0');
    if (vk >= 'A' && vk <= 'Z')
        return XK_a + (vk - 'A');
    if (vk >= 0x60 && vk <= 0x69)               /* numeric keypad 0..9 */
        return XK_KP_0 + (vk - 0x60);
    switch (vk) {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x13: return XK_Pause;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x21: return XK_Prior;
    case 0x22: return XK_Next;
    case 0x23: return XK_End;
    case 0x24: return XK_Home;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x2C: return XK_Print;
    case 0x2D: return XK_Insert;
    case 0x2E: return XK_Delete;
    case 0x6A: return XK_KP_Multiply;
    case 0x6B: return XK_KP_Add;
    case 0x6D: return XK_KP_Subtract;
    case 0x6E: return XK_KP_Decimal;
    case 0x6F: return XK_KP_Divide;
    }
    return NoSymbol;
}

static unsigned int mods_to_x(unsigned int mods)
{
    unsigned int x = 0;

    if (mods & MOD_ALT)
        x |= Mod1Mask;
    if (mods & MOD_CONTROL)
        x |= ControlMask;
    if (mods & MOD_SHIFT)
        x |= ShiftMask;
    if (mods & MOD_WIN)
        x |= Mod4Mask;
    return x;
}

/* Errors on our own connection (BadAccess: another client holds the key)
   are noted; anything else goes to the handler that was there before. */
static int (*previous_handler)(Display *, XErrorEvent *);

static int grab_error_handler(Display *d, XErrorEvent *e)
{
    if (d == dpy) {
        grab_failed = 1;
        return 0;
    }
    return previous_handler ? previous_handler(d, e) : 0;
}

/* Grab or ungrab the key with every CapsLock/NumLock combination. Call with
   lock held. Returns 0 if the X server refused the grab. */
static int set_grab(KeyCode keycode, unsigned int xmods, int grab)
{
    Window root = DefaultRootWindow(dpy);
    int i;

    previous_handler = XSetErrorHandler(grab_error_handler);
    grab_failed = 0;
    for (i = 0; i < 4; i++) {
        if (grab)
            XGrabKey(dpy, keycode, xmods | ignored_mods[i], root, False,
                     GrabModeAsync, GrabModeAsync);
        else
            XUngrabKey(dpy, keycode, xmods | ignored_mods[i], root);
    }
    XSync(dpy, False);
    XSetErrorHandler(previous_handler);
    return !grab_failed;
}

/* Background thread: reads our connection's events and posts WM_HOTKEY. */
static void *event_loop(void *arg)
{
    struct pollfd pfd;
    XEvent ev;
    (void)arg;

    pfd.fd = ConnectionNumber(dpy);
    pfd.events = POLLIN;
    for (;;) {
        void *hwnd = NULL;
        int id = 0;
        unsigned int vk = 0, mods = 0;
        int found = 0;
        int i;

        pthread_mutex_lock(&lock);
        if (XPending(dpy)) {
            XNextEvent(dpy, &ev);
            if (ev.type == KeyPress) {
                unsigned int state = ev.xkey.state & RELEVANT_MODS;
                /* As on Windows, only the press is the hotkey's: letting the grab go sends the
                 * key's release to the focused window. */
                XUngrabKeyboard(dpy, ev.xkey.time);
                XFlush(dpy);
                for (i = 0; i < MAX_HOTKEYS; i++) {
                    if (hotkeys[i].used && hotkeys[i].keycode == ev.xkey.keycode
                        && hotkeys[i].xmods == state) {
                        hwnd = hotkeys[i].hwnd;
                        id = hotkeys[i].id;
                        vk = hotkeys[i].vk;
                        mods = hotkeys[i].mods;
                        found = 1;
                        break;
                    }
                }
            }
            pthread_mutex_unlock(&lock);
            /* Posted outside the lock: it calls into Mono. */
            if (found)
                stub_post_message(hwnd, WM_HOTKEY, (intptr_t)id,
                                  (intptr_t)((vk << 16) | mods));
            continue;
        }
        pthread_mutex_unlock(&lock);
        poll(&pfd, 1, 100);
    }
    return NULL;
}

int RegisterHotKey(void *hwnd, int id, unsigned int fsModifiers, unsigned int vk)
{
    unsigned int mods = fsModifiers & (MOD_ALT | MOD_CONTROL | MOD_SHIFT | MOD_WIN);
    KeySym sym = vk_to_keysym(vk);
    KeyCode keycode;
    int i, slot = -1, err = 0;
    pthread_t thread;

    pthread_mutex_lock(&lock);
    if (!display()) {
        err = ERROR_NO_DISPLAY;
        goto out;
    }
    keycode = sym == NoSymbol ? 0 : XKeysymToKeycode(dpy, sym);
    if (!keycode) {
        err = ERROR_INVALID_PARAMETER;
        goto out;
    }
    for (i = 0; i < MAX_HOTKEYS; i++) {
        if (hotkeys[i].used && hotkeys[i].vk == vk && hotkeys[i].mods == mods) {
            err = ERROR_HOTKEY_ALREADY_REGISTERED;
            goto out;
        }
    }
    /* The same window and id again: the new key replaces the old one. */
    for (i = 0; i < MAX_HOTKEYS; i++) {
        if (hotkeys[i].used && hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
            set_grab(hotkeys[i].keycode, hotkeys[i].xmods, 0);
            hotkeys[i].used = 0;
        }
        if (!hotkeys[i].used && slot < 0)
            slot = i;
    }
    if (slot < 0) {
        err = ERROR_INVALID_PARAMETER;
        goto out;
    }
    if (!set_grab(keycode, mods_to_x(mods), 1)) {
        set_grab(keycode, mods_to_x(mods), 0);
        err = ERROR_HOTKEY_ALREADY_REGISTERED;   /* held by another X client */
        goto out;
    }
    hotkeys[slot].used = 1;
    hotkeys[slot].hwnd = hwnd;
    hotkeys[slot].id = id;
    hotkeys[slot].vk = vk;
    hotkeys[slot].mods = mods;
    hotkeys[slot].keycode = keycode;
    hotkeys[slot].xmods = mods_to_x(mods);
    if (!thread_started && pthread_create(&thread, NULL, event_loop, NULL) == 0) {
        pthread_detach(thread);
        thread_started = 1;
    }
out:
    pthread_mutex_unlock(&lock);
    if (err) {
        errno = err;
        return 0;
    }
    return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
    int i, found = 0;

    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_HOTKEYS; i++) {
        if (hotkeys[i].used && hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
            set_grab(hotkeys[i].keycode, hotkeys[i].xmods, 0);
            hotkeys[i].used = 0;
            found = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    if (!found)
        errno = ERROR_HOTKEY_NOT_REGISTERED;
    return found;
}

/* ---- messages ---- */

int PostMessage(void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    return stub_post_message(hwnd, msg, wparam, lparam);
}

/* ---- winmm ---- */

/* Nothing is played: the answer is whether the file could be read. */
int PlaySound(const char *name, void *hmod, unsigned int flags)
{
    FILE *f;
    (void)hmod;
    (void)flags;

    if (!name)
        return 0;
    f = fopen(name, "rb");
    if (!f)
        return 0;
    fclose(f);
    return 1;
}
