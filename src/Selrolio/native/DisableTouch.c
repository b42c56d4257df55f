/* DisableTouch.dll: turns off the touch gestures Windows adds on top of a window, so that a kiosk
   window receives plain touches only. Built with the mingw-w64 cross-compiler, see Selrolio.csproj. */
#include <windows.h>

/* Flags of the "MicrosoftTabletPenServiceProperty" window property (tpcshrd.h). */
#define TABLET_DISABLE_PRESSANDHOLD      0x00000001
#define TABLET_DISABLE_PENTAPFEEDBACK    0x00000008
#define TABLET_DISABLE_PENBARRELFEEDBACK 0x00000010
#define TABLET_DISABLE_FLICKS            0x00010000
#define TABLET_DISABLE_SMOOTHSCROLLING   0x00080000
#define TABLET_DISABLE_FLICKFALLBACKKEYS 0x00100000

/* Press-and-hold (right click), tap feedback and flicks are turned off for the window hWnd.
   Returns FALSE when the window does not exist. */
__declspec(dllexport) BOOL __cdecl SetTouchDisableProperty(HWND hWnd)
{
    DWORD flags = TABLET_DISABLE_PRESSANDHOLD | TABLET_DISABLE_PENTAPFEEDBACK | TABLET_DISABLE_PENBARRELFEEDBACK
                  | TABLET_DISABLE_FLICKS | TABLET_DISABLE_SMOOTHSCROLLING | TABLET_DISABLE_FLICKFALLBACKKEYS;
    return SetPropW(hWnd, L"MicrosoftTabletPenServiceProperty", (HANDLE)(ULONG_PTR)flags);
}
