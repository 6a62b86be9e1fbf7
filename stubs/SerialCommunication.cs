// Stand-in for the Windows Runtime (Windows.Devices.SerialCommunication): serial ports through
// System.IO.Ports, a port's id being its path.
using System;
using System.IO;
using System.IO.Ports;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.SerialCommunication
{
    /// <summary>
    /// Has only one value, unlike Windows, which also defines the other stop-bit counts.
    /// </summary>
    public enum SerialStopBitCount
    {
        One
    }

    public enum SerialParity
    {
        None
    }

    public enum SerialHandshake
    {
        None
    }

    public class SerialDevice : IDisposable
    {
        private readonly SerialPort port;

        private SerialDevice(SerialPort port)
        {
            this.port = port;
            StreamAdapter stream = new StreamAdapter(port.BaseStream);
            InputStream = stream;
            OutputStream = stream;
        }

        public static string GetDeviceSelector()
        {
            // Returns a fixed type name, unlike Windows, whose selector is a device query string.
            return nameof(SerialDevice);
        }

        /// <summary>
        /// Opens the port at the path deviceId; null when it can't be opened.
        /// </summary>
        public static AsyncOperation<SerialDevice> FromIdAsync(string deviceId)
        {
            SerialPort port = new SerialPort(deviceId);
            try
            {
                port.Open();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                port.Dispose();
                return new AsyncOperation<SerialDevice>(null);
            }
            return new AsyncOperation<SerialDevice>(new SerialDevice(port));
        }

        /// <summary>
        /// These port settings are set-only in this stub; in Windows they can also be read.
        /// </summary>
        public uint BaudRate { set => port.BaudRate = (int)value; }

        public ushort DataBits { set => port.DataBits = value; }

        public SerialStopBitCount StopBits { set => port.StopBits = Enum.Parse<StopBits>(value.ToString()); }

        public SerialParity Parity { set => port.Parity = Enum.Parse<Parity>(value.ToString()); }

        public SerialHandshake Handshake { set => port.Handshake = Enum.Parse<Handshake>(value.ToString()); }

        /// <summary>
        /// A read that gets no data in this time throws a TimeoutException.
        /// </summary>
        public TimeSpan ReadTimeout { set => port.ReadTimeout = (int)value.TotalMilliseconds; }

        public TimeSpan WriteTimeout { set => port.WriteTimeout = (int)value.TotalMilliseconds; }

        public IInputStream InputStream { get; }

        public IOutputStream OutputStream { get; }

        public void Dispose()
        {
            port.Dispose();
        }
    }
}
