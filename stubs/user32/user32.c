/* Stand-in for Windows' user32.dll under Mono: the three functions that LyncUtils imports.
   Built into libuser32.so beside the Common assembly. There is no Lync window here:
   FindWindow finds none, and the other two do nothing. */
#include <stddef.h>

void *FindWindow(const char *lpClassName, const char *lpWindowName) { return NULL; }
int ShowWindowAsync(void *hWnd, int nCmdShow) { return 0; }
int SetForegroundWindow(void *hWnd) { return 0; }
