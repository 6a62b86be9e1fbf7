/*
 * An abstract connection to an instrument, where each operation comes in a blocking and a Task
 * form. Program uses it in this order: open, write text, read the reply, close. How baud rate,
 * download mode and firmware upload behave is left to each subclass.
 */
using CalnoRen.Comm;
using System.Threading.Tasks;

namespace CalnoRen.Devices
{
    /// <summary>
    /// A connection to an instrument, which text is written to and read from.
    /// </summary>
    public abstract class Device
    {
        public abstract int Baudrate { get; }

        public abstract void Open();

        public abstract void Open(int baudrate);

        public abstract Task OpenAsync();

        public abstract Task OpenAsync(int baudrate);

        public abstract void ClearBuffer();

        public abstract Task ClearBufferAsync();

        public abstract string Read();

        public abstract Task<string> ReadAsync();

        public abstract void Write(string s);

        public abstract Task WriteAsync(string s);

        public abstract void Close();

        public abstract void EnterDownloadMode();

        public abstract void LeaveDownloadMode();

        public abstract bool SupportsDownloading { get; }

        public abstract bool IsWireless { get; }

        public abstract bool IsProgramPortOnly { get; }

        public abstract FirmwareUploader GetFirmwareUploader();
    }
}
