/*
 * Reads the device ID through the Windows CE KernelIoControl call and returns its preset key as an
 * uppercase hex string. GetDeviceID starts with a 20-byte buffer whose first integer states its
 * size, grows the buffer when the kernel reports it too small, and then reads the offsets and
 * sizes of the two keys from the fixed header.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;

namespace CyvaRia
{
    internal class deviceID
    {
        /// <summary>
        /// Imported with SetLastError so Marshal.GetLastWin32Error can read the failure code after
        /// a false return.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool KernelIoControl(
            int dwIoControlCode, IntPtr lpInBuf, int nInBufSize,
            byte[] lpOutBuf, int nOutBufSize, ref int lpBytesReturned);
        private const int ERROR_NOT_SUPPORTED = 50;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private static int METHOD_BUFFERED = 0;
        private static int FILE_ANY_ACCESS = 0;
        private static int FILE_DEVICE_HAL = 0x00000101;
        /// <summary>
        /// Packs the fields in the usual control-code layout: device type shifted by 16, access by
        /// 14, function number by 2, method in the low bits; here 0x101 &lt;&lt; 16 | 21 &lt;&lt; 2
        /// gives 0x01010054.
        /// </summary>
        private static int IOCTL_HAL_GET_DEVICEID =
            ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14)
            | ((21) << 2) | (METHOD_BUFFERED);
        public static string GetDeviceID()
        {
            // Twenty bytes cover a header of five four-byte integers: the size at offset 0 and key
            // offset/size pairs at 4, 8, 12 and 16. The size is written into the first integer
            // before the call.
            byte[] outbuff = new byte[20];
            int bytesReturned;
            bool succeeded = false;

            int outsize = outbuff.Length;
            BitConverter.GetBytes(outsize).CopyTo(outbuff, 0);

            // Call the native method
            bytesReturned = 0;
            // The loop ends only on success or a throw.
            while (!succeeded)
            {
                if (KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0,
                                    outbuff, outsize, ref bytesReturned))
                {
                    succeeded = true;
                }
                else
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    switch (errorCode)
                    {
                        // A not-supported result stops at once, with the Win32 error kept as the
                        // inner exception.
                        case ERROR_NOT_SUPPORTED:
                            throw new NotSupportedException(
                                "IOCTL_HAL_GET_DEVICEID is not supported on"
                                + " this device", new Win32Exception(
                                    errorCode));
                        case ERROR_INSUFFICIENT_BUFFER:
                            // The first four bytes are taken as the size the kernel needs; a new
                            // buffer of that size is made, its size written into it again, and the
                            // loop retries. A reported 52 becomes a 52-byte buffer.
                            outsize = BitConverter.ToInt32(outbuff, 0);
                            outbuff = new byte[outsize];
                            BitConverter.GetBytes(
                                outsize).CopyTo(outbuff, 0);
                            break;
                        default:
                            throw new Win32Exception(
                                errorCode, "Unexpected error");
                    }
                }
            }
            // Assume the output is large enough for the device ID structure
            int presetKeyOffset = BitConverter.ToInt32(outbuff, 4);
            int presetKeySize = BitConverter.ToInt32(outbuff, 8);
            int platformKeyOffset = BitConverter.ToInt32(outbuff, 12);
            int platformKeySize = BitConverter.ToInt32(outbuff, 16);

            // Append the preset key as formatted hex strings
            StringBuilder sb = new StringBuilder();
            // Offsets count from the start of outbuff; each byte becomes two uppercase hex digits,
            // so a 16-byte preset key yields 32 characters. An offset or size past the buffer end
            // throws IndexOutOfRangeException.
            for (int i = presetKeyOffset; i < presetKeyOffset + presetKeySize; i++)
            {
                sb.Append(string.Format("{0:X2}", outbuff[i]));
            }
            return sb.ToString();
        }
    }

}
