/*
 * Tests the serial device list and serial device I/O against a socat pseudo-terminal pair in a
 * fresh temp directory. Each test first writes a tab-separated port list and points SERIAL_DEVICES
 * at it, then asks DeviceList for devices. The constructor must finish starting socat and waiting
 * for both links before a test opens either end. Dispose tears socat and the directory down after
 * each test.
 */
using CalnoRen.Core.UniversalWindows.Comm.Devices;
using CalnoRen.Devices;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using DeviceList = CalnoRen.UniversalWindows.Comm.Devices.DeviceList;

namespace Tests
{
    /// <summary>
    /// The instrument is the far end B of a socat pseudo terminal pair; the device opens A. The
    /// tests share SERIAL_DEVICES, so they stay in this one class.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;
        private readonly Process socat;

        public DeviceTests()
        {
            // Both ends are raw with echo off, so bytes written to A arrive unchanged at B and
            // nothing is echoed back to the writer.
            socat = Process.Start("socat", $"pty,raw,echo=0,link={dir}/A pty,raw,echo=0,link={dir}/B");
            // Waits up to 5000 ms for socat to create both links, so a test does not open a path
            // that does not exist yet.
            SpinWait.SpinUntil(() => File.Exists(dir + "/A") && File.Exists(dir + "/B"), 5000);
        }

        public void Dispose()
        {
            // socat is stopped and awaited before the directory is deleted, so the links and the
            // port list go away with it.
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Each line is "port&lt;TAB&gt;description". The variable is process-wide and is never
        /// restored, so each test sets its own list.
        /// </summary>
        private void ListPorts(params string[] ports)
        {
            File.WriteAllLines(dir + "/ports", ports);
            Environment.SetEnvironmentVariable("SERIAL_DEVICES", dir + "/ports");
        }

        [Fact]
        public async Task FindsTheInstrumentPortsOnly()
        {
            // Only three of the five lines are expected back, in file order, each shown by its
            // description.
            ListPorts("COM3\tBluegiga BLED112", "FTDIBUS\\VID_0403\tUSB Serial Port", "COM4\tFTDIBUS", "COM5\tSilicon Labs CP210x", "COM1\tCommunications Port");
            string[] expected = { "Bluegiga BLED112", "USB Serial Port", "Silicon Labs CP210x" };

            Assert.Equal(expected, (await DeviceList.GetAvailableDevicesAsync()).Select(device => device.ToString()));
            Device[] devices = DeviceList.GetAvailableDevices(out string errors);
            Assert.Equal(expected, devices.Select(device => device.ToString()));
            Assert.All(devices, device => Assert.IsType<SerialPortDevice>(device));
            Assert.Empty(errors);

            // A missing list file yields no devices, with the error text naming the file instead
            // of an exception.
            Environment.SetEnvironmentVariable("SERIAL_DEVICES", dir + "/missing");
            Assert.Empty(DeviceList.GetAvailableDevices(out errors));
            Assert.Contains("missing", errors);
        }

        [Fact]
        public async Task TalksToTheInstrument()
        {
            // Lists only the A end, so Single() gets the device the instrument talks to through B.
            ListPorts(dir + "/A\tSilicon Labs CP210x");
            Device device = (await DeviceList.GetAvailableDevicesAsync()).Single();
            using SerialPort instrument = new SerialPort(dir + "/B") { ReadTimeout = 2000 };
            instrument.Open();

            await device.OpenAsync();
            await device.WriteAsync("ping\n");
            Assert.Equal("ping", instrument.ReadLine());

            instrument.Write("pong\n");
            string answer = string.Empty;
            // Reads are collected until a newline arrives, because one ReadAsync may return only
            // part of "pong\n"; 100 reads is the cap.
            for (int i = 0; i < 100 && !answer.EndsWith("\n"); i++)
                answer += await device.ReadAsync();
            Assert.Equal("pong\n", answer);

            // "stale" has no newline. The 100 ms delay lets it reach the device side before the
            // buffer is cleared.
            instrument.Write("stale");
            await Task.Delay(100);
            await device.ClearBufferAsync();
            // After clearing, ReadAsync is expected to return an empty string rather than wait for
            // data.
            Assert.Equal(string.Empty, await device.ReadAsync());

            // Closing and opening again must work on the same device object.
            device.Close();
            await device.OpenAsync();
            device.Close();
        }

        [Fact]
        public async Task OpeningAMissingDeviceThrows()
        {
            ListPorts(dir + "/gone\tSilicon Labs CP210x");
            Device device = (await DeviceList.GetAvailableDevicesAsync()).Single();

            // OpenAsync is passed as a method group, so the exception is raised when the returned
            // task is awaited.
            IOException e = await Assert.ThrowsAsync<IOException>(device.OpenAsync);
            Assert.Equal("Serial device not found", e.Message);
        }
    }
}
