/*
 * Expects deviceID.GetDeviceID to return the first 16 characters of /etc/machine-id in upper case.
 */
using System.IO;
using CyvaRia;
using Xunit;

namespace Board.Tests
{
    public class DeviceIDTests
    {
        [Fact]
        public void DeviceIDIsThePresetKeyInUpperCaseHex()
        {
            string machineId = File.ReadAllText("/etc/machine-id").Substring(0, 16).ToUpperInvariant();
            Assert.Equal(machineId, deviceID.GetDeviceID());
        }
    }
}
