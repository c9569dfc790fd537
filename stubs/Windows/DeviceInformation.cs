// Stand-in for the Windows Runtime device enumeration (Windows.Devices.Enumeration) that the
// project calls from the desktop. The asynchronous operations are plain Tasks. No camera or
// microphone is found on this machine, so every list is empty.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Devices.Enumeration
{
    public enum DeviceClass
    {
        AudioCapture,
        VideoCapture
    }

    public class DeviceInformation
    {
        public string Id { get; private set; }
        public string Name { get; private set; }

        public static Task<IReadOnlyList<DeviceInformation>> FindAllAsync(DeviceClass deviceClass)
        {
            return Task.FromResult<IReadOnlyList<DeviceInformation>>(new DeviceInformation[0]);
        }
    }
}
