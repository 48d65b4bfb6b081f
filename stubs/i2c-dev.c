// Device stand-in, preloaded by stubs/i2c-dev: the plain file that it makes at /dev/i2c-BUS takes
// the I2C_SLAVE address selection, as a real bus device does. Every other ioctl goes to the C library.
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/stat.h>
#include <linux/i2c-dev.h>

int ioctl(int fd, unsigned long request, ...)
{
	va_list args;
	va_start(args, request);
	void *arg = va_arg(args, void *);
	va_end(args);

	struct stat st;
	if (request == I2C_SLAVE && fstat(fd, &st) == 0 && S_ISREG(st.st_mode))
	{
		return 0;
	}

	int (*libc_ioctl)(int, unsigned long, void *) = dlsym(RTLD_NEXT, "ioctl");
	return libc_ioctl(fd, request, arg);
}
