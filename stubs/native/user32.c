/*
 * Stand-in for the Windows user32.dll functions that EvteRio.Windows.iGridLib imports
 * (iGNativeMethods) and that the help viewer imports (CommonUtils: AllowSetForegroundWindow;
 * HVControlHelper: SendMessage),
 * for running them under Mono on Linux. Built into libuser32.so, which Mono finds for
 * user32.dll beside the assemblies.
 *
 * GetUpdateRect answers that an update region may be pending, so the grid repaints instead
 * of moving window pixels with ScrollWindowEx; ScrollWindowEx moves nothing.
 */
#include <stddef.h>

#define ERROR_REGION  0

int ScrollWindowEx(void *hWnd, int dx, int dy, const void *prcScroll, const void *prcClip,
                   void *hrgnUpdate, void *prcUpdate, unsigned int flags)
{
    (void)hWnd; (void)dx; (void)dy; (void)prcScroll; (void)prcClip;
    (void)hrgnUpdate; (void)prcUpdate; (void)flags;
    return ERROR_REGION;
}

/* Nonzero: an update region may be pending. */
int GetUpdateRect(void *hWnd, void *lpRect, int bErase)
{
    (void)hWnd; (void)lpRect; (void)bErase;
    return 1;
}

#define EM_GETPASSWORDCHAR 210

/* No window here answers a message, but for EM_GETPASSWORDCHAR the system password
   character (U+25CF) that a box with UseSystemPasswordChar gives. */
void *SendMessage(void *hWnd, unsigned int msg, void *wParam, void *lParam)
{
    (void)hWnd; (void)wParam; (void)lParam;
    return msg == EM_GETPASSWORDCHAR ? (void *)0x25CF : NULL;
}

/* There is no foreground lock to lift. */
int AllowSetForegroundWindow(unsigned int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}
