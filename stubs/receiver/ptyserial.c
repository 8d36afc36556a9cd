/*
 * Stand-in for a serial receiver's modem lines. A pseudo-terminal (the receiver stand-in that
 * socat makes) has no modem lines, so the TIOCM* ioctls that Mono's SerialPort.Open makes fail
 * there. Preloaded (LD_PRELOAD), this library lets exactly those calls succeed on a
 * pseudo-terminal, reporting no lines set; every other call goes to the real ioctl.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list args;
	void *arg;
	int result;

	va_start(args, request);
	arg = va_arg(args, void *);
	va_end(args);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result == -1 && (errno == EINVAL || errno == ENOTTY) &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET && arg)
			*(int *)arg = 0;
		return 0;
	}
	return result;
}
