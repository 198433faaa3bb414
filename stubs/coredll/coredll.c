/* Stand-in for the Windows CE kernel's KernelIoControl in coredll.dll, for machines that have no
   Windows CE kernel. The build makes it into libcoredll.so beside the board, where Mono finds it
   for DllImport("coredll.dll"). It answers IOCTL_HAL_GET_DEVICEID with a DEVICE_ID laid out as
   src/deviceID.cs reads it: its size at byte 0, the preset key's offset and size at 4 and 8, the
   platform key's at 12 and 16. The preset key is the first 8 bytes of this machine's
   /etc/machine-id, the platform key the next 8. Errors go into errno, which Mono hands to
   Marshal.GetLastWin32Error. */
#include <errno.h>
#include <stdio.h>
#include <string.h>

#define IOCTL_HAL_GET_DEVICEID 0x01010054
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INSUFFICIENT_BUFFER 122
#define HEADER_SIZE 20
#define KEY_SIZE 8

int KernelIoControl(int code, void *in, int inSize, unsigned char *out, int outSize, int *returned)
{
    int header[5] = { HEADER_SIZE + 2 * KEY_SIZE, HEADER_SIZE, KEY_SIZE, HEADER_SIZE + KEY_SIZE, KEY_SIZE };
    FILE *machineId;
    int i;

    if (code != IOCTL_HAL_GET_DEVICEID) {
        errno = ERROR_NOT_SUPPORTED;
        return 0;
    }
    if (outSize < header[0]) {
        memcpy(out, header, sizeof(int));
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    machineId = fopen("/etc/machine-id", "r");
    if (machineId == NULL)
        return 0;
    for (i = 0; i < 2 * KEY_SIZE; i++) {
        if (fscanf(machineId, "%2hhx", &out[HEADER_SIZE + i]) != 1) {
            fclose(machineId);
            errno = EINVAL;
            return 0;
        }
    }
    fclose(machineId);
    memcpy(out, header, sizeof header);
    *returned = header[0];
    return 1;
}
