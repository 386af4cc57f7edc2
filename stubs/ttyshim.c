/* Stand-in for the modem-control lines of a real serial port: an LD_PRELOAD library
   for running against a pseudo-terminal. Mono's SerialPort.Open sets DTR and RTS with
   TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC, which a pty refuses with ENOTTY; only then are
   those four answered here (TIOCMGET: no line set). Every other call is the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return ret;
}
