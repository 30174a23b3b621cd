/*
 * Stand-in for the Windows gdi32.dll functions that EvteRio.Windows.iGridLib imports
 * (iGNativeMethods), for running the grid under Mono on Linux. Built into libgdi32.so;
 * the library's EvteRio.Windows.iGridLib.dll.config maps gdi32.dll to it.
 *
 * Under Mono all drawing is done by GDI+ (System.Drawing), so a device context has no
 * GDI clip region: GetClipRgn answers 0, and the region and clip calls keep the handles
 * they are given and change nothing. No GDI device context or bitmap can be created.
 */
#include <stddef.h>

#define ERROR_REGION  0
#define SIMPLEREGION  2

/* The handle is only kept by the caller and given back to DeleteObject. */
void *CreateRectRgn(int left, int top, int right, int bottom)
{
    static int region;
    (void)left; (void)top; (void)right; (void)bottom;
    return &region;
}

/* 0: the device context has no clip region. */
int GetClipRgn(void *hdc, void *hrgn)
{
    (void)hdc; (void)hrgn;
    return 0;
}

int SelectClipRgn(void *hdc, void *hrgn)
{
    (void)hdc; (void)hrgn;
    return SIMPLEREGION;
}

int IntersectClipRect(void *hdc, int left, int top, int right, int bottom)
{
    (void)hdc; (void)left; (void)top; (void)right; (void)bottom;
    return SIMPLEREGION;
}

int DeleteObject(void *hObject)
{
    (void)hObject;
    return 1;
}

/* NULL: nothing was selected. */
void *SelectObject(void *hdc, void *hgdiobj)
{
    (void)hdc; (void)hgdiobj;
    return NULL;
}

/* NULL: no GDI device context exists here. */
void *CreateCompatibleDC(void *hdc)
{
    (void)hdc;
    return NULL;
}

int DeleteDC(void *hdc)
{
    (void)hdc;
    return 1;
}

/* NULL: no GDI bitmap exists here. */
void *CreateCompatibleBitmap(void *hdc, int width, int height)
{
    (void)hdc; (void)width; (void)height;
    return NULL;
}
