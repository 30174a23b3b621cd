/*
 * Stand-in for the Windows comctl32.dll function that EvteRio.Windows.iGridLib imports
 * (iGNativeMethods.ImageList_DrawIndirect), for running the grid under Mono on Linux.
 * Built into libcomctl32.so, which Mono finds for comctl32.dll beside the assemblies.
 *
 * There is no native image list here, so it answers that it drew nothing.
 */
#include <stddef.h>

int ImageList_DrawIndirect(void *pimldp)
{
    (void)pimldp;
    return 0;
}
