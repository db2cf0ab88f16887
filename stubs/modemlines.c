/*
 * Stand-in for a serial line's modem signals, preloaded (LD_PRELOAD) into mono with the stand-in
 * device of serial-device.sh. Mono's SerialPort.Open reads and sets the modem lines with
 * TIOCMGET, TIOCMBIS and TIOCMBIC, which a pseudo-terminal refuses with ENOTTY. Only where the
 * real ioctl refuses one of those does this answer, as a line with no modem signal set.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (real_ioctl == NULL)
    {
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    }
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY
        && (request == TIOCMGET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
        {
            *(int *)arg = 0;
        }
        errno = 0;
        return 0;
    }
    return result;
}
