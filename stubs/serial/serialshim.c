/* Device stand-in (serial line): LD_PRELOAD shim for a socat pty pair used in place of a serial port.
 * Mono's SerialPort.Open() sets DTR/RTS through the modem-line ioctls, which a pty refuses
 * (ENOTTY or EINVAL). This makes TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC succeed in that case
 * (TIOCMGET then reports no lines set) and leaves every other call alone.
 * Build: gcc -shared -fPIC -o libserialshim.so serialshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc, saved = errno;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = saved;
        return 0;
    }
    return rc;
}
