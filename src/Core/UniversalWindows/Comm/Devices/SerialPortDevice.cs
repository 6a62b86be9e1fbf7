/*
 * Wraps a Windows serial device as a Device using async members, while the synchronous Open, Read,
 * Write and ClearBuffer throw NotImplementedException. OpenAsync configures the port as 8 data
 * bits, one stop bit, no parity and no handshake, attaches a reader and writer, then starts a
 * high-priority thread-pool work item that runs ReadLoop. ReadLoop appends each received chunk to
 * a shared string buffer under bufferLock, and ReadAsync takes that buffer, waiting briefly when
 * it is empty. Close cancels the loop before disposing the streams and device.
 * DiscoverDevicesAsync builds one instance per serial port whose name or Id matches a filter.
 */
using CalnoRen.Comm;
using CalnoRen.Core.UniversalWindows.Comm.Devices;
using CalnoRen.Devices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Devices.SerialCommunication;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.System.Threading;
namespace CalnoRen.Core.UniversalWindows.Comm.Devices
{
    public class SerialPortDevice
        : Device
    {
        public SerialPortDevice()
        {
        }

        /// <summary>
        /// The address is the device Id later passed to SerialDevice.FromIdAsync; the name is only
        /// returned by ToString.
        /// </summary>
        public SerialPortDevice(string portAdress, string portname, int baudrate = 230400)
        {
            comPortAdress = portAdress;
            comPortName = portname;
            Baud = baudrate;
        }

        readonly string comPortAdress;
        readonly string comPortName;
        private SerialDevice SerialPort;
        private DataReader dataReaderObject;
        private DataWriter dataWriterObject;
        readonly int Baud;

        /// <summary>
        /// Close cancels this handle, and ReadLoop polls its Status to know when to stop.
        /// </summary>
        private IAsyncAction currentReadLoop;
        /// <summary>
        /// Set by ReadLoop when a read fails outside cancellation and turned into an IOException by
        /// ReadAsync.
        /// </summary>
        private Exception readError;
        /// <summary>
        /// ReadLoop appends here and ReadAsync swaps it for an empty string, so each received
        /// character is returned once.
        /// </summary>
        private string stringbuffer = string.Empty;
        private readonly object bufferLock = new object();

        private string lastcommand = string.Empty;

        public override string ToString()
        {
            return comPortName;
        }

        public override int Baudrate => Baud;

        public override void Open()
        {
            Open(Baud);
        }

        public override void Open(int baudrate)
        {
            throw new NotImplementedException();
        }

        public override async Task OpenAsync()
        {
            await OpenAsync(Baud);
        }

        public override async Task OpenAsync(int baudrate)
        {
            SerialPort = await SerialDevice.FromIdAsync(comPortAdress);
            if (SerialPort == null)
                throw new IOException("Serial device not found");

            // Configure serial settings
            SerialPort.BaudRate = (uint)baudrate;
            SerialPort.StopBits = SerialStopBitCount.One;
            SerialPort.DataBits = 8;
            SerialPort.Parity = SerialParity.None;
            SerialPort.Handshake = SerialHandshake.None;

            // A 1 ms read timeout keeps LoadAsync from blocking long, so the loop can notice
            // cancellation; the resulting TimeoutException is swallowed there.
            SerialPort.ReadTimeout = TimeSpan.FromMilliseconds(1);
            SerialPort.WriteTimeout = TimeSpan.FromMilliseconds(1000);

            dataReaderObject = new DataReader(SerialPort.InputStream);
            // Partial lets LoadAsync(512) complete with whatever bytes are available instead of
            // waiting for all 512.
            dataReaderObject.InputStreamOptions = InputStreamOptions.Partial;
            dataReaderObject.ByteOrder = ByteOrder.LittleEndian;

            dataWriterObject = new DataWriter(SerialPort.OutputStream);

            await Task.Delay(100);
            // Cleared so a reopened port does not report a failure from an earlier session.
            readError = null;
            // RunAsync hands its IAsyncAction to WaitForTask; cancelling that action in Close is
            // what sets the Status that ReadLoop checks.
            currentReadLoop = ThreadPool.RunAsync(WaitForTask, WorkItemPriority.High);
        }

        public override void ClearBuffer()
        {
            throw new NotImplementedException();
        }

        public override async Task ClearBufferAsync()
        {
            // Discards incoming data for 200 ms; each empty ReadAsync waits up to 20 ms, so
            // roughly ten calls run, and a recorded read error escapes as IOException.
            DateTime current = DateTime.Now;
            while ((DateTime.Now - current).TotalMilliseconds < 200)
                await ReadAsync();
        }

        private async Task ReadLoop(IAsyncAction action)
        {
            if (SerialPort is null)
                return;

            while (action.Status != AsyncStatus.Canceled)
            {
                string receivedstring = string.Empty;
                try
                {
                    // With zero bytes loaded, ReadString(0) yields an empty string, which leads to
                    // the 1 ms back-off below.
                    uint bytesread = await dataReaderObject.LoadAsync(512);
                    receivedstring = dataReaderObject.ReadString(bytesread);
                }
                catch (TimeoutException) { } // timeout exception when no data is available
                catch (Exception e)
                {
                    // The device is gone: end the loop and let ReadAsync report it.
                    if (action.Status != AsyncStatus.Canceled)
                        readError = e;
                    // Ends the loop for good, so no data is buffered until OpenAsync starts a new
                    // one.
                    return;
                }

                // Data that arrives during shutdown is dropped rather than buffered.
                if (action.Status == AsyncStatus.Canceled)
                    return;
                if (receivedstring.Length > 0)
                {
                    lock (bufferLock)
                    {
                        stringbuffer += receivedstring;
                    }
                }
                else
                {
                    await Task.Delay(1);
                }
                receivedstring = null;
            }
        }

        public override string Read()
        {
            throw new NotImplementedException();
        }

        public override async Task<string> ReadAsync()
        {
            DateTime TimeOut = DateTime.Now + TimeSpan.FromMilliseconds(20);
            string str = string.Empty;

            // wait for data
            lock (bufferLock)
            {
                // Buffered data is taken before any waiting, so it returns at once.
                str = stringbuffer;
                stringbuffer = string.Empty;
            }
            // Polls every 5 ms until text arrives or the 20 ms deadline passes, then may return an
            // empty string.
            while ((str.Length == 0) && (DateTime.Now < TimeOut))
            {
                lock (bufferLock)
                {
                    str = stringbuffer;
                    stringbuffer = string.Empty;
                }
                if (str.Length == 0)
                    await Task.Delay(5);
            }
            // The error surfaces only once the buffer is empty: if the loop fails after receiving
            // 3 characters, the next call returns them and the call after throws.
            if (str.Length == 0 && readError != null)
                throw new IOException(readError.Message, readError);

            return str;
        }


        private void WaitForTask(IAsyncAction a)
        {
            // Blocks the pool thread for the whole life of the loop; the work item completes only
            // when ReadLoop returns.
            this.ReadLoop(a).Wait();
        }

        public override void Write(string s)
        {
            throw new NotImplementedException();
        }

        public override async Task WriteAsync(string s)
        {
            dataWriterObject.WriteString(s);

            // WriteString only stages the text in the writer; StoreAsync sends it to the output
            // stream, subject to the 1000 ms write timeout.
            await dataWriterObject.StoreAsync().AsTask();
        }

        public override void Close()
        {
            try
            {
                // Cancelling first means the exception the loop gets from the disposed reader is
                // treated as shutdown and not stored in readError.
                if (!(currentReadLoop is null)) currentReadLoop.Cancel();
                if (!(dataReaderObject is null)) dataReaderObject.Dispose();
                if (!(dataWriterObject is null)) dataWriterObject.Dispose();
                if (!(SerialPort is null)) SerialPort.Dispose();
            }
            catch (IOException) { }
        }

        public override void EnterDownloadMode()
        {
            throw new NotImplementedException();
        }

        public override void LeaveDownloadMode()
        {
            throw new NotImplementedException();
        }

        public async Task GetAvailablePorts(List<string> portAdresses, List<string> portNames)
        {
            DeviceInformationCollection informationCollection = await DeviceInformation.FindAllAsync(SerialDevice.GetDeviceSelector());
            foreach (DeviceInformation device in informationCollection)
            {
                // Only ports whose name or Id contains one of these substrings are listed; all
                // others are skipped.
                if (device.Name.Contains("Bluegiga") || device.Id.Contains("FTDIBUS") || device.Name.Contains("Silicon Labs")) // Commonly used (USB) Virtual Com Port
                {
                    portAdresses.Add(device.Id);
                    portNames.Add(device.Name);
                }
            }
        }

        public static async Task<List<Device>> DiscoverDevicesAsync()
        {
            List<string> portAdresses = new List<string>();
            List<string> portNames = new List<string>();
            // The two lists are filled in step, so index i in both describes the same port.
            await new SerialPortDevice().GetAvailablePorts(portAdresses, portNames);
            Device[] devices = new Device[portNames.Count];
            for (int i = 0; i < portNames.Count; i++)
            {
                // Each discovered port gets the default baud rate of 230400.
                devices[i] = new SerialPortDevice(portAdresses[i], portNames[i]);
            }
            return devices.ToList();
        }

        public override bool SupportsDownloading => true;
        public override bool IsWireless => false;

        public override bool IsProgramPortOnly => false;

        public override FirmwareUploader GetFirmwareUploader()
        {
            return null;
        }
    }
}
