/*
 * STAND-IN for the Windows power calls that PWR imports from kernel32.dll, advapi32.dll
 * and user32.dll. Under mono on Linux those libraries do not exist, so this file is built
 * (by build.sh) as libkernel32.so, libadvapi32.so and libuser32.so. ExitWindowsEx only
 * prints which action it was asked for and returns success; nothing is shut down.
 */
#include <stdio.h>
#include <stdint.h>

#define EWX_SHUTDOWN 0x00000001
#define EWX_REBOOT   0x00000002

void *GetCurrentProcess(void)
{
    return (void *)(intptr_t)-1;
}

int OpenProcessToken(void *process, int access, void **token)
{
    *token = process;
    return 1;
}

int LookupPrivilegeValue(const char *host, const char *name, int64_t *luid)
{
    *luid = 19; /* SeShutdownPrivilege */
    return 1;
}

int AdjustTokenPrivileges(void *token, int disableAll, void *newState, int length, void *previous, void *returnLength)
{
    return 1;
}

int ExitWindowsEx(int flags, int reason)
{
    const char *action = (flags & EWX_REBOOT) ? "restart" : (flags & EWX_SHUTDOWN) ? "shutdown" : "logoff";
    printf("ExitWindowsEx: %s (flags 0x%x)\n", action, flags);
    fflush(stdout);
    return 1;
}
