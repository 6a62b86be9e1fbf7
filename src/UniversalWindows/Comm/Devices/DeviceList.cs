/*
 * Exposes device discovery by delegating to the core DeviceList, constructed with an empty
 * discovery list and both flags false.
 */
using CalnoRen.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalnoRen.UniversalWindows.Comm.Devices
{
    public class DeviceList
    {
        public DeviceList() { }

        public static Device[] GetAvailableDevices(out string errors)
        {
            return new CalnoRen.Devices.DeviceList(new List<CalnoRen.Devices.DeviceList.DiscoverDevicesFunc>()).GetAvailableDevices(out errors, false, false);
        }

        public static async Task<Device[]> GetAvailableDevicesAsync()
        {
            // The async path passes an empty list of pending discovery tasks.
            return await new CalnoRen.Devices.DeviceList(new List<Task<List<Device>>>()).GetAvailableDevicesAsync(false, false);
        }
    }
}
