/*
 * Sets up the library for this app and prints the app's name and version, then lists the
 * instruments found and, if there is one, sends the first a hello line and prints its reply. It
 * then loads a method from the path in args[0] and a session from args[1]. It saves both again
 * into four files in the working directory. Each target file is created empty by NewFile before a
 * StorageFile is taken for it.
 */
using CalnoRen;
using CalnoRen.Core.UniversalWindows;
using CalnoRen.Data;
using CalnoRen.Devices;
using CalnoRen.UniversalWindows;
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml;

namespace Example
{
    public class App : Application
    {
    }

    /// <summary>
    /// Talks to the first instrument found, then loads the method and session files named on the
    /// command line and saves them again to new files.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            CoreDependencies.Init(new App());
            Console.WriteLine(LoadSaveHelperFunctions.GetExecutingAssemblyNameAndVersion());

            Device[] devices = await CalnoRen.UniversalWindows.Comm.Devices.DeviceList.GetAvailableDevicesAsync();
            Console.WriteLine("Devices found: " + string.Join<Device>(", ", devices));
            if (devices.Length > 0)
            {
                await devices[0].OpenAsync();
                await devices[0].WriteAsync("hello\n");
                // Waits 200 ms so the instrument has time to answer before the single read.
                await Task.Delay(200);
                // Trim drops the line end and any padding around the reply.
                Console.WriteLine(devices[0] + " answered: " + (await devices[0].ReadAsync()).Trim());
                devices[0].Close();
            }

            Method method = await LoadSaveHelperFunctions.LoadMethod(await StorageFile.GetFileFromPathAsync(args[0]));
            // Both arguments are required; a missing one throws IndexOutOfRangeException.
            SessionManager session = await LoadSaveHelperFunctions.LoadSessionFile(await StorageFile.GetFileFromPathAsync(args[1]));
            await LoadSaveHelperFunctions.SaveMethod(method, await NewFile("saved.method"));
            // Unlike the save above it, SaveToFile writes UTF-8 after an APPLICATION line naming
            // the app and its version.
            await LoadSaveHelperFunctions.SaveToFile(method, await NewFile("saved-with-app.method"));
            await LoadSaveHelperFunctions.SaveSessionFile(session, await NewFile("saved.session"));
            // Throws if the session holds no measurements; SaveToFile sets the measurement's
            // method filename to "saved" first.
            await LoadSaveHelperFunctions.SaveToFile(session.Measurements[0], await NewFile("saved.measurement"));
        }

        private static async Task<StorageFile> NewFile(string path)
        {
            // Creates the file, or empties an existing one, so the path exists before a
            // StorageFile is requested.
            File.WriteAllBytes(path, new byte[0]);
            Console.WriteLine("Saving " + path);
            return await StorageFile.GetFileFromPathAsync(path);
        }
    }
}
