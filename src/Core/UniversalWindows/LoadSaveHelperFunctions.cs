/*
 * Reads and writes method and session data in Windows storage files by buffering each whole file
 * in memory. Loading reads every byte of the file into an array and parses it from a memory
 * stream. Saving serializes into a memory stream first, empties the file, and then writes the
 * buffered bytes from offset zero. A separate helper builds a display string from the app
 * package's name and version.
 */
using CalnoRen.Data;
using CalnoRen.DataFiles;
using System.IO;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.Storage.Streams;

namespace CalnoRen.Core.UniversalWindows
{
    public partial class LoadSaveHelperFunctions
    {
        public LoadSaveHelperFunctions() { }

        /// <summary>
        /// Opens the file read-only and returns the Method that MethodFile2 parses from its full
        /// contents; a null file throws before anything is opened.
        /// </summary>
        public static async Task<Method> LoadMethod(StorageFile storageFile)
        {
            if (storageFile == null)
                throw new System.ArgumentNullException(nameof(storageFile));

            Method method = null;
            using (IRandomAccessStream stream = await storageFile.OpenAsync(FileAccessMode.Read))
            {
                ulong size = stream.Size;
                using (var inputStream = stream.GetInputStreamAt(0))
                {
                    using (var dataReader = new Windows.Storage.Streams.DataReader(inputStream))
                    {
                        // Loads the whole file in one call, so the parser never reads past the
                        // buffer; UnconsumedBufferLength then gives the number of bytes actually
                        // loaded.
                        await dataReader.LoadAsync((uint)size);
                        byte[] bytes = new byte[dataReader.UnconsumedBufferLength];
                        dataReader.ReadBytes(bytes);

                        // The parser reads from a memory copy positioned at its start, so the file
                        // stream is no longer involved once the bytes are copied.
                        using (var reader = new StreamReader(new MemoryStream(bytes) { Position = 0 }))
                        {
                            method = MethodFile2.FromStream(reader);
                        }
                    }
                }
            }

            return method;
        }

        public static async Task SaveMethod(Method method, StorageFile storageFile)
        {
            using (var stream = await storageFile.OpenAsync(FileAccessMode.ReadWrite))
            {
                // Truncating first means a save that is shorter than the old content leaves none
                // of the old trailing bytes in the file.
                stream.Size = 0;
                using (var memStream = new MemoryStream())
                {
                    using (var writer = new StreamWriter(memStream))
                    {
                        MethodFile2.Save(writer, method);
                        // StreamWriter buffers text, so without this flush the memory stream could
                        // be empty or partial when ToArray copies it.
                        writer.Flush();
                        using (var outStream = stream.GetOutputStreamAt(0))
                        {
                            using (var dataWriter = new DataWriter(outStream))
                            {
                                dataWriter.Write(memStream.ToArray());
                                // StoreAsync commits the DataWriter's buffered bytes to the output
                                // stream, and FlushAsync then pushes them to the file.
                                await dataWriter.StoreAsync();
                                await outStream.FlushAsync();
                            }
                        }
                    }
                }
            }
        }


        public static async Task<SessionManager> LoadSessionFile(StorageFile storageFile)
        {
            if (storageFile == null)
                throw new System.ArgumentNullException(nameof(storageFile));

            // The session is created before the file is opened, so the returned object is the one
            // that Load filled in place.
            var session = new SessionManager();
            using (IRandomAccessStream stream = await storageFile.OpenAsync(FileAccessMode.Read))
            {
                ulong size = stream.Size;
                using (var inputStream = stream.GetInputStreamAt(0))
                {
                    using (var dataReader = new Windows.Storage.Streams.DataReader(inputStream))
                    {
                        await dataReader.LoadAsync((uint)size);
                        byte[] bytes = new byte[dataReader.UnconsumedBufferLength];
                        dataReader.ReadBytes(bytes);

                        using (var reader = new StreamReader(new MemoryStream(bytes) { Position = 0 }))
                        {
                            // Load receives the reader's underlying memory stream rather than the
                            // reader itself, along with the file's path.
                            session.Load(reader.BaseStream, storageFile.Path, false);
                        }
                    }
                }
            }

            return session;
        }


        public static async Task SaveSessionFile(SessionManager sessionManager, StorageFile storageFile)
        {
            using (var stream = await storageFile.OpenAsync(FileAccessMode.ReadWrite))
            {
                // As with methods, the file is emptied before the serialized session bytes are
                // written from offset zero.
                stream.Size = 0;
                using (var memStream = new MemoryStream())
                {
                    using (var writer = new StreamWriter(memStream))
                    {
                        sessionManager.Save(writer);
                        writer.Flush();
                        using (var outStream = stream.GetOutputStreamAt(0))
                        {
                            using (var dataWriter = new DataWriter(outStream))
                            {
                                dataWriter.Write(memStream.ToArray());
                                await dataWriter.StoreAsync();
                                await outStream.FlushAsync();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The caller owns the returned reader and its memory stream, and disposing the reader
        /// releases both.
        /// </summary>
        private static StreamReader ByteArrayToStreamReader(byte[] data)
        {
            var stream = new MemoryStream(data);
            stream.Position = 0;
            return new StreamReader(stream);
        }

        public static string GetExecutingAssemblyNameAndVersion()
        {
            Package currentPack = Package.Current;
            // The inner format fills the version template with the package's major, minor, build
            // and revision numbers, and the outer template combines that text with the display
            // name.
            return string.Format(Localization.UniversalWindows.CalnoRen_Core_UniversalWindows_LoadSaveHelperFunctions_Name_Version, currentPack.DisplayName, string.Format(Localization.UniversalWindows.CalnoRen_Core_UniversalWindows_LoadSaveHelperFunctions_Version, currentPack.Id.Version.Major, currentPack.Id.Version.Minor, currentPack.Id.Version.Build, currentPack.Id.Version.Revision));
        }
    }
}
