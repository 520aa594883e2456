/*
 * Stand-in for the one Kernel32.dll function the service calls (built as libKernel32.so): the
 * console session is session 1, as on a Windows desktop with one signed-in user.
 */
#include <stdint.h>

uint32_t WTSGetActiveConsoleSessionId(void)
{
    return 1;
}
