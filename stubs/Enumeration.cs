// Stand-in for the Windows Runtime (Windows.Devices.Enumeration): the machine's serial ports, one a
// line as "id<TAB>name" in the text file that the environment variable SERIAL_DEVICES names.
using System;
using System.Collections.Generic;
using System.IO;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public class DeviceInformationCollection : List<DeviceInformation>
    {
    }

    public class DeviceInformation
    {
        private DeviceInformation(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        /// <summary>
        /// Every listed port; none when SERIAL_DEVICES is unset.
        /// </summary>
        public static AsyncOperation<DeviceInformationCollection> FindAllAsync(string selector)
        {
            DeviceInformationCollection devices = new DeviceInformationCollection();
            string listFile = Environment.GetEnvironmentVariable("SERIAL_DEVICES");
            if (listFile != null)
            {
                foreach (string line in File.ReadAllLines(listFile))
                {
                    string[] fields = line.Split('\t');
                    devices.Add(new DeviceInformation(fields[0], fields[1]));
                }
            }
            return new AsyncOperation<DeviceInformationCollection>(devices);
        }
    }
}
