/* Stand-in for the Windows system libraries (user32, kernel32, gdi32, shell32, winspool, msvcrt)
 * that the program calls through P/Invoke. This machine has no Windows desktop: each function
 * answers as a desktop with no other windows, no printers and no shell would (the keys held are
 * those held on the X display).
 * Built by test.sh (CMake) into bin/libwin32.so; the program's App.config maps the DLL names here. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>

typedef void *HANDLE;

/* user32: windows of other programs (the help viewer, a first copy of the program) */
HANDLE FindWindow(const char *cls, const char *title) { return 0; }
HANDLE FindWindowA(const char *cls, const char *title) { return 0; }
int ShowWindow(HANDLE hwnd, int cmd) { return 0; }
int SetForegroundWindow(HANDLE hwnd) { return 0; }
int IsIconic(HANDLE hwnd) { return 0; }
intptr_t SendMessageTimeout(HANDLE hwnd, unsigned msg, intptr_t wp, intptr_t lp, unsigned flags, unsigned timeout, intptr_t *result)
{
    if (result) *result = 0;
    return 0; /* no window answered */
}
intptr_t SendMessageTimeoutA(HANDLE hwnd, unsigned msg, intptr_t wp, intptr_t lp, unsigned flags, unsigned timeout, intptr_t *result)
{
    return SendMessageTimeout(hwnd, msg, wp, lp, flags, timeout, result);
}
intptr_t SendMessage(HANDLE hwnd, int msg, intptr_t wp, intptr_t lp) { return 0; }
intptr_t SendMessageA(HANDLE hwnd, int msg, intptr_t wp, intptr_t lp) { return 0; }
int MoveWindow(HANDLE hwnd, int x, int y, int w, int h, int redraw) { return 0; }
int SetProcessDPIAware(void) { return 1; }
/* A key is held when it is down on the X display the program shows on ($DISPLAY); only Escape
 * (VK_ESCAPE) is asked for. Without a display no key is held. */
short GetAsyncKeyState(int vkey)
{
    static Display *dpy;
    char keys[32];
    KeyCode code;
    if (vkey != 0x1B || (!dpy && !(dpy = XOpenDisplay(NULL)))) return 0;
    code = XKeysymToKeycode(dpy, XK_Escape);
    XQueryKeymap(dpy, keys);
    return (keys[code / 8] >> (code % 8)) & 1 ? (short)0x8000 : 0;
}
unsigned GetDoubleClickTime(void) { return 500; }
/* No native cursor can be made here: a null handle, which leaves the default cursor. */
HANDLE CreateCursor(HANDLE inst, int hx, int hy, int w, int h, const void *andplane, const void *xorplane) { return 0; }

/* Keys: the virtual key code is its own scan code; a key's name is the letter or digit itself. */
unsigned MapVirtualKeyW(unsigned code, unsigned type) { return code; }
int GetKeyNameTextW(int32_t lparam, uint16_t *buf, int size)
{
    unsigned code = ((uint32_t)lparam >> 16) & 0xff;
    if (size < 2 || !((code >= '0' && code <= '9') || (code >= 'A' && code <= 'Z'))) return 0;
    buf[0] = (uint16_t)code;
    buf[1] = 0;
    return 1;
}

/* kernel32 */
HANDLE GetModuleHandle(const char *name) { return 0; }
HANDLE GetModuleHandleA(const char *name) { return 0; }
unsigned GlobalGetAtomName(unsigned short atom, char *buf, int size) { return 0; }
unsigned GlobalGetAtomNameA(unsigned short atom, char *buf, int size) { return 0; }
int GetVolumeInformation(const char *root, char *name, int namesize, unsigned *serial, unsigned *maxlen, unsigned *flags, char *fs, int fssize) { return 0; }
int GetVolumeInformationA(const char *root, char *name, int namesize, unsigned *serial, unsigned *maxlen, unsigned *flags, char *fs, int fssize) { return 0; }

/* gdi32: no font glyph table; each character is reported missing (0xffff). */
unsigned GetGlyphIndicesW(HANDLE hdc, const uint16_t *text, int count, uint16_t *indices, unsigned flags)
{
    for (int i = 0; i < count; i++) indices[i] = 0xffff;
    return (unsigned)count;
}

/* gdi32: selecting an object into a device context (no previous object to give back). */
HANDLE SelectObject(HANDLE hdc, HANDLE obj) { return 0; }

/* shell32: no shell to open documents with (a result of 32 or less is a failure). */
HANDLE ShellExecute(HANDLE hwnd, const char *op, const char *file, const char *params, const char *dir, int show) { return (HANDLE)(intptr_t)2; }
HANDLE ShellExecuteA(HANDLE hwnd, const char *op, const char *file, const char *params, const char *dir, int show) { return (HANDLE)(intptr_t)2; }

/* winspool: no printers. */
int OpenPrinterA(const char *name, HANDLE *printer, void *defaults) { if (printer) *printer = 0; return 0; }
int ClosePrinter(HANDLE printer) { return 0; }
int StartDocPrinterA(HANDLE printer, int level, void *doc) { return 0; }
int EndDocPrinter(HANDLE printer) { return 0; }
int StartPagePrinter(HANDLE printer) { return 0; }
int EndPagePrinter(HANDLE printer) { return 0; }
int WritePrinter(HANDLE printer, void *bytes, int count, int *written) { if (written) *written = 0; return 0; }

/* msvcrt strtod as the callers marshal it (App.config maps it here): the rest of the text comes
 * back as a new string, which the runtime frees after copying. */
double win32_strtod(const char *text, char **rest)
{
    char *end = 0;
    double v = strtod(text, &end);
    if (rest) *rest = strdup(end ? end : "");
    return v;
}
