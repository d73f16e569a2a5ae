/*
 * Stand-in for a serial cable's line, loaded with LD_PRELOAD, so that a serial port library opens
 * one end of a pty pair (as made by socat) with the settings of a real port.
 * A pty has no modem-control lines: the kernel refuses TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC
 * on it. Where it does, these requests succeed as on a cable with no lines raised.
 * A pty also keeps 8 data bits and no parity whatever is asked, which glibc's tcsetattr reports as
 * EINVAL. Where that is the only difference, the settings are taken as a cable would take them.
 * Every other call passes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);

    result = real_ioctl(fd, request, argument);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && argument)
            *(int *)argument = 0;
        result = 0;
    }
    return result;
}

int tcsetattr(int fd, int actions, const struct termios *settings)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct termios applied;
    int result;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");

    result = real_tcsetattr(fd, actions, settings);
    if (result == -1 && errno == EINVAL && tcgetattr(fd, &applied) == 0
        && (applied.c_cflag & ~(CSIZE | PARENB)) == (settings->c_cflag & ~(CSIZE | PARENB)))
        result = 0;
    return result;
}
