/* Part of the serial printer stand-in: a pseudo-terminal has no modem lines, so the kernel
 * refuses the DTR/RTS requests (TIOCMBIS, TIOCMBIC, TIOCMSET, TIOCMGET) that a serial port
 * program sends. Preloaded (LD_PRELOAD) into the program that talks to the printer stand-in,
 * this keeps the lines' state for such a port instead of failing; every other ioctl is the
 * real one. Build: gcc -shared -fPIC -o serial_lines.so serial_lines.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines = 0;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = 0;
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL) && arg != 0)
    {
        int *bits = (int *)arg;
        switch (request)
        {
        case TIOCMBIS: modem_lines |= *bits; return 0;
        case TIOCMBIC: modem_lines &= ~*bits; return 0;
        case TIOCMSET: modem_lines = *bits; return 0;
        case TIOCMGET: *bits = modem_lines; return 0;
        }
    }
    return result;
}
