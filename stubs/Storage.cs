// Stand-in for the Windows Runtime (Windows.Storage): files of the local file system.
using System.IO;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum FileAccessMode
    {
        Read,
        ReadWrite
    }

    public class StorageFile
    {
        private StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string DisplayName => global::System.IO.Path.GetFileNameWithoutExtension(Path);

        public static AsyncOperation<StorageFile> GetFileFromPathAsync(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found", path);
            return new AsyncOperation<StorageFile>(new StorageFile(path));
        }

        /// <summary>
        /// Opens the file as it is: ReadWrite keeps its content.
        /// </summary>
        public AsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            FileStream stream = File.Open(Path, FileMode.Open, accessMode == FileAccessMode.Read ? FileAccess.Read : FileAccess.ReadWrite);
            return new AsyncOperation<IRandomAccessStream>(new StreamAdapter(stream));
        }
    }
}
