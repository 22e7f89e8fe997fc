/*
 * Stand-in for the handheld's native system libraries (coredll, cellcore): the memory status and
 * the telephony calls that DeviceInfo and formMenu make. It reports this machine's figures:
 * memory from the kernel, manufacturer, model and revision from DMI and the kernel, and a serial
 * number made from the machine id. One line device is offered, and it always has a serial number.
 * Built as libcoredll.so and copied as libCoreDll.so and libcellcore.so (see coredll.targets).
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <sys/sysinfo.h>
#include <sys/resource.h>
#include <sys/utsname.h>

#define LINEERR_BADDEVICEID             0x80000002
#define LINEERR_INCOMPATIBLEAPIVERSION  0x8000000C
#define LINEERR_INVALAPPHANDLE          0x80000015
#define LINEERR_INVALLINEHANDLE         0x8000002B
#define LINEERR_STRUCTURETOOSMALL       0x8000004D

#define TAPI_VERSION    0x00020000
#define NUM_DEVS        1

typedef struct
{
    uint32_t dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys;
    uint32_t dwTotalPageFile, dwAvailPageFile, dwTotalVirtual, dwAvailVirtual;
} MEMORYSTATUS;

typedef struct
{
    uint32_t dwTotalSize, dwNeededSize, dwUsedSize, dwOptions;
    void *hEvent, *hCompletionPort;
    uint32_t dwCompletionKey;
} LINEINITIALIZEEXPARAMS;

/* Fixed part of LINEGENERALINFO: total, needed and used sizes, then five size/offset pairs. */
typedef struct
{
    uint32_t dwTotalSize, dwNeededSize, dwUsedSize;
    uint32_t str[5][2];
} LINEGENERALINFO;

/* The three libraries are copies that share nothing, so the handles are fixed values. */
#define LINE_APP    ((void *)1)
#define LINE        ((void *)2)

static uint32_t clamp32(unsigned long long v)
{
    return v > UINT32_MAX ? UINT32_MAX : (uint32_t)v;
}

/* Value in bytes of a "Name:  N kB" line of /proc/meminfo, or 0 when it is missing. */
static unsigned long long meminfo(const char *name)
{
    char l[256];
    unsigned long long kb = 0;
    size_t n = strlen(name);
    FILE *f = fopen("/proc/meminfo", "r");
    if (!f)
        return 0;
    while (fgets(l, sizeof l, f))
        if (strncmp(l, name, n) == 0 && l[n] == ':' && sscanf(l + n + 1, "%llu", &kb) == 1)
            break;
    fclose(f);
    return kb * 1024;
}

void GlobalMemoryStatus(MEMORYSTATUS *ms)
{
    struct sysinfo si;
    struct rlimit rl;
    unsigned long long total, avail, vsize = 0, pages;
    FILE *f;

    memset(ms, 0, sizeof *ms);
    ms->dwLength = sizeof *ms;
    if (sysinfo(&si) != 0)
        return;
    total = (unsigned long long)si.totalram * si.mem_unit;
    avail = meminfo("MemAvailable");
    if (avail == 0)
        avail = (unsigned long long)(si.freeram + si.bufferram) * si.mem_unit;
    ms->dwMemoryLoad = total ? (uint32_t)(100 - avail * 100 / total) : 0;
    ms->dwTotalPhys = clamp32(total);
    ms->dwAvailPhys = clamp32(avail);
    ms->dwTotalPageFile = clamp32((unsigned long long)si.totalswap * si.mem_unit);
    ms->dwAvailPageFile = clamp32((unsigned long long)si.freeswap * si.mem_unit);

    /* Virtual: this process's address space limit, less what it already maps. */
    ms->dwTotalVirtual = UINT32_MAX;
    if (getrlimit(RLIMIT_AS, &rl) == 0 && rl.rlim_cur != RLIM_INFINITY)
        ms->dwTotalVirtual = clamp32(rl.rlim_cur);
    if ((f = fopen("/proc/self/statm", "r")) != NULL)
    {
        if (fscanf(f, "%llu", &pages) == 1)
            vsize = pages * (unsigned long long)sysconf(_SC_PAGESIZE);
        fclose(f);
    }
    ms->dwAvailVirtual = vsize < ms->dwTotalVirtual ? ms->dwTotalVirtual - (uint32_t)vsize : 0;
}

int32_t lineInitializeEx(void **lphLineApp, void *hInstance, void *lpfnCallback,
                         const char *lpszFriendlyAppName, int32_t *lpdwNumDevs,
                         int32_t *lpdwAPIVersion, LINEINITIALIZEEXPARAMS *params)
{
    *lphLineApp = LINE_APP;
    *lpdwNumDevs = NUM_DEVS;
    if (*lpdwAPIVersion == 0 || *lpdwAPIVersion > TAPI_VERSION)
        *lpdwAPIVersion = TAPI_VERSION;
    if (params)
        params->dwNeededSize = params->dwUsedSize = sizeof *params;
    return 0;
}

int32_t lineNegotiateAPIVersion(void *hLineApp, int32_t dwDeviceID, int32_t dwAPILowVersion,
                                int32_t dwAPIHighVersion, int32_t *lpdwAPIVersion, uint32_t *lpExtensionID)
{
    if (hLineApp != LINE_APP)
        return LINEERR_INVALAPPHANDLE;
    if (dwDeviceID < 0 || dwDeviceID >= NUM_DEVS)
        return LINEERR_BADDEVICEID;
    if (dwAPILowVersion > TAPI_VERSION)
        return LINEERR_INCOMPATIBLEAPIVERSION;
    *lpdwAPIVersion = dwAPIHighVersion < TAPI_VERSION ? dwAPIHighVersion : TAPI_VERSION;
    memset(lpExtensionID, 0, 4 * sizeof(uint32_t));    /* no extensions */
    return 0;
}

int32_t lineOpen(void *hLineApp, int32_t dwDeviceID, void **lphLine, int32_t dwAPIVersion,
                 int32_t dwExtVersion, void *dwCallbackInstance, int32_t dwPrivileges,
                 int32_t dwMediaModes, void *lpCallParams)
{
    if (hLineApp != LINE_APP)
        return LINEERR_INVALAPPHANDLE;
    if (dwDeviceID < 0 || dwDeviceID >= NUM_DEVS)
        return LINEERR_BADDEVICEID;
    *lphLine = LINE;
    return 0;
}

int32_t lineClose(void *hLine)
{
    return hLine == LINE ? 0 : LINEERR_INVALLINEHANDLE;
}

int32_t lineShutdown(void *hLineApp)
{
    return hLineApp == LINE_APP ? 0 : LINEERR_INVALAPPHANDLE;
}

/* First line of a file without its line end, or an empty string. */
static char *read_line(const char *path, char *buf, size_t n)
{
    FILE *f = fopen(path, "r");
    buf[0] = '\0';
    if (f)
    {
        if (!fgets(buf, n, f))
            buf[0] = '\0';
        fclose(f);
    }
    buf[strcspn(buf, "\r\n")] = '\0';
    return buf;
}

/* The machine id (128 bits in hex) in decimal; the host id when there is no machine id. */
static void serial_number(char *out, size_t n)
{
    char id[64], digits[48];
    unsigned __int128 v = 0;
    int i = sizeof digits - 1;
    const char *p;

    if (!*read_line("/etc/machine-id", id, sizeof id))
        read_line("/var/lib/dbus/machine-id", id, sizeof id);
    for (p = id; *p; p++)
    {
        unsigned d = *p <= '9' ? *p - '0' : (*p | 0x20) - 'a' + 10;
        if (d > 15)
            break;
        v = v << 4 | d;
    }
    if (p == id)
        v = (uint32_t)gethostid();
    digits[i] = '\0';
    do
    {
        digits[--i] = '0' + (int)(v % 10);
        v /= 10;
    } while (v);
    snprintf(out, n, "%s", digits + i);
}

/* Writes s, UTF-8, as UTF-16 with a terminating null when out is given; returns its size in bytes. */
static uint32_t utf16(const char *s, uint16_t *out)
{
    const unsigned char *p = (const unsigned char *)s;
    uint32_t n = 0, c;
    do
    {
        c = *p++;
        if (c >= 0xE0 && c < 0xF0 && (p[0] & 0xC0) == 0x80 && (p[1] & 0xC0) == 0x80)
            c = (c & 0x0F) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F), p += 2;
        else if (c >= 0xC0 && c < 0xE0 && (p[0] & 0xC0) == 0x80)
            c = (c & 0x1F) << 6 | (p[0] & 0x3F), p++;
        else if (c >= 0x80)
            c = '?';
        if (out)
            out[n] = (uint16_t)c;
        n++;
    } while (c);
    return 2 * n;
}

/*
 * Fills the caller's buffer, whose first field gives its size. The needed size is always set;
 * the strings are written only when they all fit, as the caller first asks with the bare
 * 52-byte structure to learn the size. Each string's size counts its terminating null.
 */
int32_t lineGetGeneralInfo(void *hLine, LINEGENERALINFO *info)
{
    char text[4][256];
    struct utsname un;
    uint32_t used = sizeof *info;
    int i;

    if (hLine != LINE)
        return LINEERR_INVALLINEHANDLE;
    if (info->dwTotalSize < sizeof *info)
        return LINEERR_STRUCTURETOOSMALL;

    uname(&un);
    if (!*read_line("/sys/class/dmi/id/sys_vendor", text[0], sizeof text[0]))
        snprintf(text[0], sizeof text[0], "%s", un.sysname);
    if (!*read_line("/sys/class/dmi/id/product_name", text[1], sizeof text[1]))
        snprintf(text[1], sizeof text[1], "%s", un.machine);
    if (!*read_line("/proc/sys/kernel/osrelease", text[2], sizeof text[2]))
        snprintf(text[2], sizeof text[2], "%s", un.release);
    serial_number(text[3], sizeof text[3]);

    info->dwNeededSize = used;
    for (i = 0; i < 4; i++)
        info->dwNeededSize += utf16(text[i], NULL);
    memset(info->str, 0, sizeof info->str);     /* the subscriber number stays empty */
    if (info->dwTotalSize >= info->dwNeededSize)
        for (i = 0; i < 4; i++)
        {
            info->str[i][0] = utf16(text[i], (uint16_t *)((char *)info + used));
            info->str[i][1] = used;
            used += info->str[i][0];
        }
    info->dwUsedSize = used;
    return 0;
}
