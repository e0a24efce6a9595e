using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A socat pty pair in a new folder: the program's end is named COM1, ComTransfer's default
    /// port, and the box's end is named ZK. Only a test that opens the default port makes the folder
    /// the current one, so a DeviceHelper left linking after its test finds no COM1 later.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private readonly Process _socat;
        private readonly string _oldDirectory = Environment.CurrentDirectory;

        public PtyPair(bool asCurrentFolder = false)
        {
            Folder = Path.Combine(Path.GetTempPath(), "pty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            _socat = Process.Start(new ProcessStartInfo("socat", "pty,link=COM1,raw,echo=0 pty,link=ZK,raw,echo=0")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
            });
            var stopwatch = Stopwatch.StartNew();
            while (!(File.Exists(Path.Combine(Folder, "COM1")) && File.Exists(Path.Combine(Folder, "ZK"))))
            {
                Assert.True(stopwatch.ElapsedMilliseconds < 10000, "socat made no pty pair");
                Thread.Sleep(20);
            }
            if (asCurrentFolder)
            {
                Environment.CurrentDirectory = Folder;
            }
        }

        public string Folder { get; }

        public string BoxPort => Path.Combine(Folder, "ZK");

        public string ProgramPort => Path.Combine(Folder, "COM1");

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldDirectory;
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Tests that use a pty pair may change the current folder, so they run one at a time.
    /// </summary>
    [CollectionDefinition("serial line", DisableParallelization = true)]
    public class SerialLineCollection
    {
    }
}
