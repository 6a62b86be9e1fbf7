/*
 * Serializes a method or a measurement into memory, reads it back as text and overwrites a
 * StorageFile with that text. Both overloads follow the same order: check arguments, serialize
 * into a MemoryStream, rewind, decode the bytes as Unicode with byte order marks honoured, then
 * truncate the target file and write the string through a DataWriter. The method overload keeps
 * DataWriter's default UTF-8 encoding, while the measurement overload switches to UTF-16LE.
 */
using CalnoRen.Data;
using CalnoRen.DataFiles;
using CalnoRen.Devices;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;

namespace CalnoRen.Core.UniversalWindows
{
    /// <summary>
    /// Helper class, used by both methods and measurements
    /// </summary>
    public partial class LoadSaveHelperFunctions
    {
        /// <summary>
        /// Save a method to the file inside a StorageFile (either local or to a SharedDrive)
        /// </summary>
        public static async Task SaveToFile(Method oMethod, StorageFile oFile)
        {
            if (oMethod == null)
            {
                throw new ArgumentNullException(nameof(oMethod));
            }

            if (oFile == null)
            {
                throw new ArgumentNullException(nameof(oFile));
            }

            using (MemoryStream oMemoryStream = new MemoryStream())
            using (StreamWriter oSW = new StreamWriter(oMemoryStream, Encoding.Unicode, 4096, true))
            {
                // The serializer writes straight into the MemoryStream through BaseStream; the
                // target path and the assembly name and version are passed along.
                MethodFile2.Save(oMethod, oSW.BaseStream, oFile.Path, true, GetExecutingAssemblyNameAndVersion());
                // Rewind so the reader starts at the first byte; left at the end, ReadToEndAsync
                // would return an empty string.
                oMemoryStream.Position = 0;

                // Decodes as UTF-16 unless a byte order mark says otherwise; leaveOpen leaves the
                // MemoryStream for the outer using to dispose.
                using (var reader = new StreamReader(oMemoryStream, Encoding.Unicode, true, 4096, true))
                {
                    string oFileStr = await reader.ReadToEndAsync();
                    using (var randomAccessStream = await oFile.OpenAsync(FileAccessMode.ReadWrite))
                    {
                        // Truncate first, or a save shorter than the old file would leave the old
                        // file's trailing bytes after the new text.
                        randomAccessStream.Size = 0;
                        using (var outputStream = randomAccessStream.GetOutputStreamAt(0))
                        {
                            using (var dataWriter = new Windows.Storage.Streams.DataWriter(outputStream))
                            {
                                dataWriter.WriteString(oFileStr);
                                // StoreAsync commits the DataWriter's buffer to the output stream;
                                // without it nothing reaches the file, and FlushAsync then pushes
                                // the stream's data out.
                                await dataWriter.StoreAsync();
                                await outputStream.FlushAsync();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save a measurement to the file inside a StorageFile (either local or to a SharedDrive)
        /// </summary>
        public static async Task SaveToFile(LoadSaveMeasurementFunctions oBase, StorageFile oFile)
        {
            if (oBase == null)
            {
                throw new ArgumentNullException(nameof(oBase));
            }

            if (oFile == null)
            {
                throw new ArgumentNullException(nameof(oFile));
            }

            using (MemoryStream oMemoryStream = new MemoryStream())
            using (StreamWriter oSW = new StreamWriter(oMemoryStream, Encoding.Unicode, 4096, true))
            {
                // Set before Save so the serialized measurement carries the target file's display
                // name as its method filename.
                oBase.MethodForEditor.MethodFilename = oFile.DisplayName;
                oBase.Save(oSW.BaseStream, oFile.Path);
                oMemoryStream.Position = 0;

                using (var reader = new StreamReader(oMemoryStream, Encoding.Unicode, true, 4096, true))
                {
                    string oFileStr = await reader.ReadToEndAsync();
                    using (var randomAccessStream = await oFile.OpenAsync(FileAccessMode.ReadWrite))
                    {
                        randomAccessStream.Size = 0;
                        using (var outputStream = randomAccessStream.GetOutputStreamAt(0))
                        {
                            using (var dataWriter = new Windows.Storage.Streams.DataWriter(outputStream))
                            {
                                // Unlike the method overload, which keeps DataWriter's UTF-8
                                // default, this writes the text as UTF-16 little-endian.
                                dataWriter.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf16LE;
                                dataWriter.WriteString(oFileStr);
                                await dataWriter.StoreAsync();
                                await outputStream.FlushAsync();
                            }
                        }
                    }
                }
            }
        }
    }
}
