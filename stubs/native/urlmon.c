/*
 * Stand-in for the Windows urlmon.dll function that the help viewer imports
 * (HelpViewer.cs: NativeMethods.CoInternetGetSession), for running it under Mono on Linux.
 * Built into liburlmon.so, which Mono finds for urlmon.dll beside the assemblies.
 *
 * There is no browser engine here, so there is no internet session: the call answers
 * E_NOTIMPL and a null session, and the viewer leaves its URL protocols unregistered.
 */
#include <stddef.h>

#define E_NOTIMPL ((int)0x80004001)

int CoInternetGetSession(unsigned int dwSessionMode, void **ppIInternetSession,
                         unsigned int dwReserved)
{
    (void)dwSessionMode; (void)dwReserved;
    if (ppIInternetSession != NULL)
        *ppIInternetSession = NULL;
    return E_NOTIMPL;
}
