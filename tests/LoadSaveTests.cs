/*
 * Round-trip tests for LoadSaveHelperFunctions. Each test writes text files into a temp directory
 * and opens them as StorageFile objects. It then loads methods, measurements or sessions, saves
 * them to other files, and compares the exact bytes or text written. Broken inputs must raise
 * InvalidDataException.
 */
using CalnoRen;
using CalnoRen.Core.UniversalWindows;
using CalnoRen.Data;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Xunit;

namespace Tests
{
    public class LoadSaveTests : IDisposable
    {
        /// <summary>
        /// Key=value lines. MeasurementText wraps them in a METHOD section followed by VALUES rows
        /// of "x;y" and END. SessionText adds a second, shorter measurement.
        /// </summary>
        private const string MethodText = "METHOD_FILENAME=cv\nTECHNIQUE=CV\nE_BEGIN=-0.5\nSCAN_RATE=0.1\n";
        private const string MeasurementText = "METHOD\n" + MethodText + "VALUES\n-0.5;1.2\n0.5;-3.75\nEND\n";
        private const string SessionText = MeasurementText + "METHOD\nMETHOD_FILENAME=dpv\nVALUES\n0;2\nEND\n";

        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private async Task<StorageFile> NewFile(string name, string text)
        {
            // The text is written as UTF-8 without a byte order mark, then opened through the
            // Storage API by path.
            File.WriteAllText(Path.Combine(dir, name), text);
            return await StorageFile.GetFileFromPathAsync(Path.Combine(dir, name));
        }

        [Fact]
        public async Task MethodsLoadAndSave()
        {
            Method method = await LoadSaveHelperFunctions.LoadMethod(await NewFile("a.method", MethodText));
            StorageFile saved = await NewFile("b.method", string.Empty);
            await LoadSaveHelperFunctions.SaveMethod(method, saved);
            Assert.Equal(MethodText, File.ReadAllText(saved.Path));

            StorageFile withApp = await NewFile("c.method", string.Empty);
            await LoadSaveHelperFunctions.SaveToFile(method, withApp);
            string appLine = "APPLICATION=" + LoadSaveHelperFunctions.GetExecutingAssemblyNameAndVersion() + "\n";
            // SaveToFile puts an APPLICATION line before the method text; the bytes are decoded as
            // UTF-8 for the check.
            Assert.Equal(appLine + MethodText, Encoding.UTF8.GetString(File.ReadAllBytes(withApp.Path)));
            // Loading the file with the APPLICATION line and saving it again with SaveMethod gives
            // back the plain method text.
            await LoadSaveHelperFunctions.SaveMethod(await LoadSaveHelperFunctions.LoadMethod(withApp), saved);
            Assert.Equal(MethodText, File.ReadAllText(saved.Path));
        }

        [Fact]
        public async Task SavingAMethodOverALongerFileLeavesNoTail()
        {
            Method method = await LoadSaveHelperFunctions.LoadMethod(await NewFile("a.method", MethodText));
            // The target already holds one more line than will be written, so the exact match
            // shows the file is cut to the new length.
            StorageFile longer = await NewFile("b.method", MethodText + "E_END=0.5\n");
            await LoadSaveHelperFunctions.SaveMethod(method, longer);
            Assert.Equal(MethodText, File.ReadAllText(longer.Path));
        }

        [Fact]
        public async Task SavesAMeasurementAsUtf16WithoutMark()
        {
            SessionManager session = await LoadSaveHelperFunctions.LoadSessionFile(await NewFile("a.session", SessionText));
            StorageFile file = await NewFile("scan 1.measurement", string.Empty);
            await LoadSaveHelperFunctions.SaveToFile(session.Measurements[0], file);
            // Encoding.Unicode.GetString keeps a leading mark as a character, so equality proves
            // UTF-16 with no mark. METHOD_FILENAME takes the file name without extension, "scan
            // 1".
            Assert.Equal(MeasurementText.Replace("=cv", "=scan 1"), Encoding.Unicode.GetString(File.ReadAllBytes(file.Path)));
        }

        [Fact]
        public async Task SessionsSaveAsTheyLoaded()
        {
            SessionManager session = await LoadSaveHelperFunctions.LoadSessionFile(await NewFile("a.session", SessionText));
            // The target starts with the session text twice; the check expects one copy only and
            // two loaded measurements.
            StorageFile saved = await NewFile("b.session", SessionText + SessionText);
            await LoadSaveHelperFunctions.SaveSessionFile(session, saved);
            Assert.Equal(2, session.Measurements.Count);
            Assert.Equal(SessionText, File.ReadAllText(saved.Path));
        }

        [Fact]
        public async Task RefusesBrokenFiles()
        {
            // An empty file, a line without "=", and a session missing END must each be refused.
            await Assert.ThrowsAsync<InvalidDataException>(async () => await LoadSaveHelperFunctions.LoadMethod(await NewFile("empty.method", string.Empty)));
            await Assert.ThrowsAsync<InvalidDataException>(async () => await LoadSaveHelperFunctions.LoadMethod(await NewFile("bad.method", "TECHNIQUE=CV\nCV\n")));
            await Assert.ThrowsAsync<InvalidDataException>(async () => await LoadSaveHelperFunctions.LoadSessionFile(await NewFile("cut.session", "METHOD\nTECHNIQUE=CV\nVALUES\n0;2\n")));
        }
    }
}
