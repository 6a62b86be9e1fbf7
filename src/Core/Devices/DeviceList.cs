using CalnoRen.Core.UniversalWindows.Comm.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalnoRen.Devices
{
    /// <summary>
    /// Finds the connected instruments: the serial ports of this platform, and what the extra
    /// discovery sources handed to it find.
    /// </summary>
    public class DeviceList
    {
        public delegate Task<List<Device>> DiscoverDevicesFunc();

        private readonly List<DiscoverDevicesFunc> discoverDevicesFuncs = new List<DiscoverDevicesFunc> { SerialPortDevice.DiscoverDevicesAsync };

        public DeviceList(List<DiscoverDevicesFunc> extraDiscoverDevicesFuncs)
        {
            discoverDevicesFuncs.AddRange(extraDiscoverDevicesFuncs);
        }

        public DeviceList(List<Task<List<Device>>> extraDiscoverDevicesTasks)
        {
            discoverDevicesFuncs.AddRange(extraDiscoverDevicesTasks.Select(task => new DiscoverDevicesFunc(() => task)));
        }

        /// <summary>
        /// The devices that all sources found; the message of each source that failed goes into
        /// errors, a line each.
        /// </summary>
        public Device[] GetAvailableDevices(out string errors, bool extraSource1, bool extraSource2)
        {
            List<Device> devices = new List<Device>();
            errors = string.Empty;
            foreach (DiscoverDevicesFunc discoverDevices in discoverDevicesFuncs)
            {
                try
                {
                    devices.AddRange(discoverDevices().GetAwaiter().GetResult());
                }
                catch (Exception e)
                {
                    errors += e.Message + Environment.NewLine;
                }
            }
            return devices.ToArray();
        }

        public async Task<Device[]> GetAvailableDevicesAsync(bool extraSource1, bool extraSource2)
        {
            List<Device>[] found = await Task.WhenAll(discoverDevicesFuncs.Select(discoverDevices => discoverDevices()));
            return found.SelectMany(devices => devices).ToArray();
        }
    }
}
