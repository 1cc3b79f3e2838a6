/* Stand-in for the Windows host's user32.dll, built by gcc into libuser32.so beside Mobilus.exe.
   It holds every entry point that Mobilus's Win32 class imports. Off Windows there is no window
   manager to ask, so each call does nothing and answers success (or an empty handle/rectangle). */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned flags) { return 1; }
int GetClientRect(void *hwnd, RECT *rect) { memset(rect, 0, sizeof *rect); return 1; }
void *GetDesktopWindow(void) { return 0; }
int BringWindowToTop(void *hwnd) { return 1; }
void *SetParent(void *child, void *parent) { return 0; }
unsigned GetWindowLong(void *hwnd, int index) { return 0; }
int SetWindowLong(void *hwnd, int index, int value) { return 0; }
