using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A stand-in serial line for tests (stubs/serial): a socat pty pair whose program end is
    /// /dev/ttyUSB&lt;n&gt; (listed by SerialPort.GetPortNames; n is the first free number from 70)
    /// and whose device end is a file in a temporary folder, where the device stand-in
    /// stubs/serial/serialdev.py can be started in any of its modes. The test host opens the
    /// port through the LD_PRELOAD shim that tests/Tests.csproj builds and sets.
    /// </summary>
    public sealed class SerialLine : IDisposable
    {
        static readonly object s_sync = new object();

        readonly Process m_socat;
        Process m_device;

        /// <summary>Port name for the program, e.g. /dev/ttyUSB70.</summary>
        public string Port { get; }

        /// <summary>Temporary folder of this line; holds the device end and any device files.</summary>
        public string Dir { get; }

        public string DeviceEnd => Path.Combine(Dir, "device");

        public SerialLine()
        {
            Dir = Path.Combine(Path.GetTempPath(), "serial-line-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            lock (s_sync)
            {
                // Directory entries, so a line whose link dangles is not taken either.
                var taken = Directory.GetFiles("/dev", "ttyUSB*");
                int n = 70;
                while (Array.IndexOf(taken, "/dev/ttyUSB" + n) >= 0)
                    n++;
                Port = "/dev/ttyUSB" + n;
                m_socat = Start("socat", $"pty,raw,echo=0,link={Port} pty,raw,echo=0,link={DeviceEnd}");
                WaitFor(() => File.Exists(Port) && File.Exists(DeviceEnd), "socat pair " + Port);
            }
        }

        /// <summary>
        /// Starts serialdev.py on the device end, e.g. StartDevice("send", file, "--every", "0.1")
        /// or StartDevice("record", file); files are best put in <see cref="Dir"/>.
        /// </summary>
        public void StartDevice(params string[] modeAndArgs)
        {
            m_device = Start("python3", $"\"{DevicePath()}\" \"{DeviceEnd}\" \"{string.Join("\" \"", modeAndArgs)}\"");
        }

        /// <summary>Waits up to 5 s for a condition and fails the test if it never holds.</summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            var deadline = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                if (DateTime.Now > deadline)
                    throw new TimeoutException("Timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        static string DevicePath()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, "stubs", "serial", "serialdev.py");
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException("stubs/serial/serialdev.py");
        }

        static Process Start(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true };
            return Process.Start(info);
        }

        static void Stop(Process process)
        {
            if (process == null)
                return;
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(2000);
            process.Dispose();
        }

        public void Dispose()
        {
            Stop(m_device);
            Stop(m_socat);
            // Killed, socat leaves its links behind.
            File.Delete(Port);
            Directory.Delete(Dir, true);
        }
    }
}
