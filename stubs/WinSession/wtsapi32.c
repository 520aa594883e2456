/*
 * Stand-in for Windows' Wtsapi32.dll (built as libWtsapi32.so): WTSQuerySessionInformationW for
 * WTSSessionInfoEx fills a WTSINFOEXW at level 1 in Windows' own layout, and WTSFreeMemory frees it.
 * The session is locked while the file `locked` lies in $CARDLOGON_STUBS (default: cardlogon-stubs
 * in the temp folder). SessionFlags answer as Windows of the version that Mono reports (the kernel
 * release): 6.2 and later give 1 for unlocked and 0 for locked, earlier versions the reverse.
 */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <sys/utsname.h>

typedef struct {
    uint32_t SessionId;
    int32_t SessionState;
    int32_t SessionFlags;
    uint16_t WinStationName[33];
    uint16_t UserName[21];
    uint16_t DomainName[18];
    int64_t LogonTime, ConnectTime, DisconnectTime, LastInputTime, CurrentTime;
    uint32_t IncomingBytes, OutgoingBytes, IncomingFrames, OutgoingFrames;
    uint32_t IncomingCompressedBytes, OutgoingCompressedBytes;
} WTSINFOEX_LEVEL1_W;

typedef struct {
    uint32_t Level;
    union { WTSINFOEX_LEVEL1_W WTSInfoExLevel1; } Data;
} WTSINFOEXW;

enum { WTSSessionInfoEx = 25 };

static int session_locked(void)
{
    char p[4096];
    const char *dir = getenv("CARDLOGON_STUBS");
    if (dir && *dir)
        snprintf(p, sizeof p, "%s/locked", dir);
    else
        snprintf(p, sizeof p, "%s/cardlogon-stubs/locked", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp");
    return access(p, F_OK) == 0;
}

static int version_at_least_6_2(void)
{
    struct utsname u;
    int major = 0, minor = 0;
    if (uname(&u) == 0) sscanf(u.release, "%d.%d", &major, &minor);
    return major > 6 || (major == 6 && minor >= 2);
}

int WTSQuerySessionInformationW(void *server, uint32_t session, int infoClass, void **buffer, uint32_t *bytes)
{
    if (infoClass != WTSSessionInfoEx) return 0;
    WTSINFOEXW *info = calloc(1, sizeof *info);
    if (!info) return 0;
    int unlocked = !session_locked();
    info->Level = 1;
    info->Data.WTSInfoExLevel1.SessionId = session;
    info->Data.WTSInfoExLevel1.SessionFlags = version_at_least_6_2() ? unlocked : !unlocked;
    *buffer = info;
    *bytes = sizeof *info;
    return 1;
}

void WTSFreeMemory(void *memory)
{
    free(memory);
}
