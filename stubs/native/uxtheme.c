/*
 * Stand-in for the Windows uxtheme.dll functions that EvteRio.Windows.iGridLib imports
 * (iGNativeMethods), for running the grid under Mono on Linux. Built into libuxtheme.so,
 * which Mono finds for uxtheme.dll beside the assemblies.
 *
 * There are no visual styles here: no theme can be opened, and every call on a theme
 * answers E_HANDLE, so the grid uses its non-themed painters.
 */
#include <stddef.h>

#define E_HANDLE ((int)0x80070006)

/* NULL: no theme is open. */
void *OpenThemeData(void *hwnd, const void *pszClassList)
{
    (void)hwnd; (void)pszClassList;
    return NULL;
}

int CloseThemeData(void *hTheme)
{
    (void)hTheme;
    return E_HANDLE;
}

int DrawThemeBackground(void *hTheme, void *hdc, int iPartId, int iStateId,
                        const void *pRect, const void *pClipRect)
{
    (void)hTheme; (void)hdc; (void)iPartId; (void)iStateId; (void)pRect; (void)pClipRect;
    return E_HANDLE;
}

int GetThemeColor(void *hTheme, int iPartId, int iStateId, int iPropId, unsigned int *pColor)
{
    (void)hTheme; (void)iPartId; (void)iStateId; (void)iPropId; (void)pColor;
    return E_HANDLE;
}

int GetThemePartSize(void *hTheme, void *hdc, int iPartId, int iStateId, const void *prc,
                     int eSize, void *psz)
{
    (void)hTheme; (void)hdc; (void)iPartId; (void)iStateId; (void)prc; (void)eSize; (void)psz;
    return E_HANDLE;
}
