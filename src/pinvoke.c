#include <sys/ioctl.h>
#include <linux/i2c-dev.h>

int invoke_ioctl(int file_handle, int address)
{
	return ioctl(file_handle, I2C_SLAVE, address);
}
