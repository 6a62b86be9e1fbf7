// Stand-in for the Windows Runtime (Windows.Storage.Streams): streams, readers and writers over .NET streams.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public enum InputStreamOptions
    {
        None,
        Partial
    }

    public enum ByteOrder
    {
        LittleEndian
    }

    public enum UnicodeEncoding
    {
        Utf8,
        Utf16LE
    }

    public interface IInputStream : IDisposable
    {
    }

    public interface IOutputStream : IDisposable
    {
        AsyncOperation<bool> FlushAsync();
    }

    public interface IRandomAccessStream : IDisposable
    {
        ulong Size { get; set; }

        IInputStream GetInputStreamAt(ulong position);

        IOutputStream GetOutputStreamAt(ulong position);
    }

    /// <summary>
    /// One .NET stream behind the three stream types; the streams taken at a position share it.
    /// </summary>
    internal class StreamAdapter : IRandomAccessStream, IInputStream, IOutputStream
    {
        internal readonly Stream Stream;

        internal StreamAdapter(Stream stream)
        {
            Stream = stream;
        }

        public ulong Size
        {
            get => (ulong)Stream.Length;
            set => Stream.SetLength((long)value);
        }

        public IInputStream GetInputStreamAt(ulong position)
        {
            Stream.Position = (long)position;
            return this;
        }

        public IOutputStream GetOutputStreamAt(ulong position)
        {
            Stream.Position = (long)position;
            return this;
        }

        public AsyncOperation<bool> FlushAsync()
        {
            Stream.Flush();
            return new AsyncOperation<bool>(true);
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }

    public class DataReader : IDisposable
    {
        private readonly Stream stream;
        private readonly List<byte> buffer = new List<byte>();

        public DataReader(IInputStream inputStream)
        {
            stream = ((StreamAdapter)inputStream).Stream;
        }

        public InputStreamOptions InputStreamOptions { get; set; }

        public ByteOrder ByteOrder { get; set; }

        public uint UnconsumedBufferLength => (uint)buffer.Count;

        /// <summary>
        /// With InputStreamOptions.Partial loads what one read of the stream gives, else reads on
        /// until count bytes or the end of the stream.
        /// </summary>
        public AsyncOperation<uint> LoadAsync(uint count)
        {
            byte[] bytes = new byte[count];
            int loaded = InputStreamOptions == InputStreamOptions.Partial
                ? stream.Read(bytes, 0, bytes.Length)
                : stream.ReadAtLeast(bytes, bytes.Length, false);
            buffer.AddRange(new ArraySegment<byte>(bytes, 0, loaded));
            return new AsyncOperation<uint>((uint)loaded);
        }

        public void ReadBytes(byte[] value)
        {
            Consume(value.Length).CopyTo(value, 0);
        }

        /// <summary>
        /// Reads codeUnitCount bytes as UTF-8 text.
        /// </summary>
        public string ReadString(uint codeUnitCount)
        {
            return Encoding.UTF8.GetString(Consume((int)codeUnitCount));
        }

        private byte[] Consume(int count)
        {
            byte[] bytes = buffer.GetRange(0, count).ToArray();
            buffer.RemoveRange(0, count);
            return bytes;
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }

    public class DataWriter : IDisposable
    {
        private readonly Stream stream;
        private readonly MemoryStream buffer = new MemoryStream();

        public DataWriter(IOutputStream outputStream)
        {
            stream = ((StreamAdapter)outputStream).Stream;
        }

        public UnicodeEncoding UnicodeEncoding { get; set; }

        /// <summary>
        /// Buffers the text as UTF-8, or as UTF-16LE when UnicodeEncoding says so, with no byte order mark.
        /// </summary>
        public void WriteString(string value)
        {
            Write((UnicodeEncoding == UnicodeEncoding.Utf16LE ? Encoding.Unicode : Encoding.UTF8).GetBytes(value));
        }

        public void Write(byte[] value)
        {
            buffer.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Writes what is buffered to the stream and returns its byte count.
        /// </summary>
        public AsyncOperation<uint> StoreAsync()
        {
            uint count = (uint)buffer.Length;
            buffer.WriteTo(stream);
            buffer.SetLength(0);
            return new AsyncOperation<uint>(count);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
