/*
 * Stand-in for the serial printer's modem-control lines when its port is a pseudo-terminal (see
 * start): preloaded into the program (LD_PRELOAD), it answers the two modem-control ioctls that a
 * pseudo-terminal refuses, TIOCMGET and TIOCMSET (how Mono reads and sets DTR and RTS), so that
 * the port opens and prints. The far end, the printer, always shows as present and ready (DSR,
 * CTS, CD); DTR and RTS keep what the program sets. Every other call, and these two on any other
 * device, go to the real ioctl.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

/* Linux numbers the pseudo-terminal slaves (/dev/pts/N) with majors 136 to 143. */
static int is_pty(int fd)
{
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

static int lines = TIOCM_DSR | TIOCM_CTS | TIOCM_CAR;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    int *arg, r;

    va_start(ap, request);
    arg = va_arg(ap, int *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    r = real_ioctl(fd, request, arg);
    if (r == -1 && errno == ENOTTY && is_pty(fd))
    {
        switch (request)
        {
        case TIOCMGET: *arg = lines; return 0;
        case TIOCMSET: lines = (lines & ~(TIOCM_DTR | TIOCM_RTS)) | (*arg & (TIOCM_DTR | TIOCM_RTS)); return 0;
        }
        errno = ENOTTY;
    }
    return r;
}
