/* Stand-in for the one Windows user32.dll call PrilaRen makes (SetFocus); not Windows.
   Built to libuser32.so beside the assemblies, where Mono's DllImport("user32.dll") finds it.
   SetFocus gives the focus to the window and returns the one that had it before. */
#include <stdint.h>

static intptr_t focused;

intptr_t SetFocus(intptr_t hwnd)
{
    intptr_t before = focused;
    focused = hwnd;
    return before;
}
