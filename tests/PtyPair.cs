using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A socat pty pair in a new folder that becomes the current one: the program's end is named
    /// COM1, ComTransfer's default port, and the box's end is named ZK.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private readonly Process _socat;
        private readonly string _oldDirectory = Environment.CurrentDirectory;

        public PtyPair()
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
            Environment.CurrentDirectory = Folder;
        }

        public string Folder { get; }

        public string BoxPort => Path.Combine(Folder, "ZK");

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldDirectory;
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Tests that use a pty pair change the current folder, so they run one at a time.
    /// </summary>
    [CollectionDefinition("serial line", DisableParallelization = true)]
    public class SerialLineCollection
    {
    }
}
