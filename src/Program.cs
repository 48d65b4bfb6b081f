/*
 * Opens the Linux I2C device node for the bus given on the command line and binds it to slave
 * address 0x68 through a native ioctl wrapper. It then reads and prints three bytes. GetI2CStream
 * disposes the stream itself on failure and otherwise hands ownership to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.IO;

namespace demo_serial_port_test
{
	class Program
	{
		/// <summary>
		/// The wrapper's result is treated as failure only when negative.
		/// </summary>
		[DllImport("pinvoke.dll", EntryPoint="invoke_ioctl"), SuppressUnmanagedCodeSecurity]
		static extern int invoke_ioctl(int file_handle, int address);

		public static FileStream GetI2CStream(int bus, byte address)
		{
			FileStream fs = File.Open(string.Format("/dev/i2c-{0}", bus), FileMode.Open, FileAccess.ReadWrite);

			if (fs.SafeFileHandle == null)
			{
				throw new Exception("fs SafeFileHandle was null?");
			}

			Console.WriteLine("Big handle is: " + fs.SafeFileHandle.DangerousGetHandle().ToInt64());
			Console.WriteLine("Handle is: " + fs.SafeFileHandle.DangerousGetHandle().ToInt32());

			// The raw descriptor is passed as an int, so the native call gets the same narrowed
			// value printed above. A failed address selection closes the stream and throws.
			var ioctl_result = invoke_ioctl(fs.SafeFileHandle.DangerousGetHandle().ToInt32(), address);

			Console.WriteLine("ioctl for " + bus + " addr " + address + " was " + ioctl_result);

			if (ioctl_result < 0)
			{
				fs.Dispose();
				throw new IOException("ioctl for " + bus + " addr " + address + " failed");
			}

			return fs;
		}

		public static void Main(string[] args)
		{
			// With no arguments args[0] throws, and a non-numeric bus makes int.Parse throw.
			var bus = int.Parse(args[0]);
			Console.WriteLine("Bus: " + bus);

			while (true)
			{
				using (var fs = GetI2CStream(bus, 0x68))
				{
					Console.WriteLine("!");

					// ReadByte returns -1 at end of stream rather than throwing.
					Console.WriteLine(fs.ReadByte());
					Console.WriteLine(fs.ReadByte());
					Console.WriteLine(fs.ReadByte());

					Console.WriteLine("!");
				}

				// Returning inside the loop limits it to one pass: one open, three reads, then
				// exit.
				return;
			}
		}
	}
}
