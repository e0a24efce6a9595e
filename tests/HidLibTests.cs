/*
 * Tests how HidTransfer and ComTransfer cut raw reads into frames that run from the Stx byte to
 * the Etx byte and are raised through ReceiveData. The Frames helper feeds reads straight into
 * AddReceiveData, so one theory checks the same framing rules on both transfers without a serial
 * line. The nested SerialLine tests run a real ComTransfer over a socat pty pair. The program
 * opens ProgramPort, and the test writes to BoxPort or disposes the pair.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HidLib;
using Xunit;

namespace Tests
{
    public class HidLibTests
    {
        private const byte Stx = 0x02, Etx = 0x03;

        /// <summary>
        /// Feeds the reads to a transfer's AddReceiveData and gives the frames it raises as text.
        /// </summary>
        private static List<string> Frames(string kind, params string[] reads)
        {
            var frames = new List<string>();
            Action<byte[]> onFrame = frame => frames.Add(Encoding.ASCII.GetString(frame));
            if (kind == "hid")
            {
                // The first argument is null! and only AddReceiveData is called afterwards.
                var hid = new HidTransfer(null!, Stx, Etx);
                hid.ReceiveData += onFrame;
                foreach (var read in reads) hid.AddReceiveData(Encoding.ASCII.GetBytes(read));
            }
            else
            {
                var com = new ComTransfer(Stx, Etx);
                com.ReceiveData += onFrame;
                foreach (var read in reads) com.AddReceiveData(Encoding.ASCII.GetBytes(read));
            }
            return frames;
        }

        [Theory]
        [InlineData("hid")]
        [InlineData("com")]
        public void FramingRules(string kind)
        {
            // A frame split across reads is raised once, whole.
            Assert.Equal(new[] { "\u0002abcdef\u0003" }, Frames(kind, "\u0002ab", "cd", "ef\u0003"));
            // Two frames in one read are raised one by one.
            Assert.Equal(new[] { "\u0002a\u0003", "\u0002b\u0003" }, Frames(kind, "\u0002a\u0003\u0002b\u0003"));
            // Bytes outside a frame are dropped.
            Assert.Equal(new[] { "\u0002a\u0003" }, Frames(kind, "xy", "z\u0003", "q\u0002a\u0003r"));
            // A new start byte drops an unfinished frame.
            Assert.Equal(new[] { "\u0002new\u0003" }, Frames(kind, "\u0002old", "\u0002new\u0003"));
        }

        /// <summary>
        /// Tests in this collection do not run in parallel with each other, because they share pty
        /// folders and may change the current folder.
        /// </summary>
        [Collection("serial line")]
        public class SerialLine
        {
            [Fact]
            public void ComTransferFramesOnlyTheBytesEachReadGives()
            {
                using var pty = new PtyPair();
                using var transfer = new ComTransfer(pty.ProgramPort, 115200, Stx, Etx);
                // A BlockingCollection lets the test wait up to 5000 ms for each frame with
                // TryTake.
                var frames = new BlockingCollection<byte[]>();
                transfer.ReceiveData += frames.Add;
                Assert.True(transfer.TryOpen());
                using var box = new FileStream(pty.BoxPort, FileMode.Open, FileAccess.ReadWrite);

                // A whole 33-byte frame first, then a shorter frame in two writes: the tail of the
                // first read must not end the second frame.
                var first = "\u0002" + new string('a', 31) + "\u0003";
                foreach (var write in new[] { first, "\u0002bcde", "fg\u0003" })
                {
                    box.Write(Encoding.ASCII.GetBytes(write));
                    box.Flush();
                    // The 300 ms pause between writes keeps each write apart on the line. The
                    // first frame is 1 + 31 + 1 = 33 bytes.
                    Thread.Sleep(300);
                }

                Assert.True(frames.TryTake(out var frame, 5000));
                Assert.Equal(first, Encoding.ASCII.GetString(frame));
                Assert.True(frames.TryTake(out frame, 5000));
                Assert.Equal("\u0002bcdefg\u0003", Encoding.ASCII.GetString(frame));
            }

            [Fact]
            public void ALineThatIsGoneRaisesDeviceRemovedOnce()
            {
                // The pair is not in a using statement because it is disposed partway through the
                // test to take the line away.
                var pty = new PtyPair();
                using var transfer = new ComTransfer(pty.ProgramPort, 115200, Stx, Etx);
                int removed = 0;
                transfer.DeviceRemoved += () => Interlocked.Increment(ref removed);
                Assert.True(transfer.TryOpen());

                pty.Dispose();
                Thread.Sleep(2000);
                // After 2000 ms the count must be exactly 1, so the event must not be raised again
                // while the transfer keeps running.
                Assert.Equal(1, removed);
            }

            [Fact]
            public async Task AWriteThatEndsOnAnotherThreadLetsTheNextWriteGo()
            {
                using var pty = new PtyPair();
                using var transfer = new ComTransfer(pty.ProgramPort, 115200, Stx, Etx);
                Assert.True(transfer.TryOpen());
                using var box = new FileStream(pty.BoxPort, FileMode.Open, FileAccess.ReadWrite);

                // The first write starts on a thread that then stays blocked, so it ends on another.
                using var release = new ManualResetEventSlim();
                var writer = new Thread(() => { transfer.WriteAsync(new byte[] { Stx, Etx }).Wait(); release.Wait(); });
                writer.Start();
                try
                {
                    // The 500 ms delay gives the first write time to finish. The second write must
                    // then complete within 3000 ms, or the lock is taken to have stayed held.
                    await Task.Delay(500);
                    var write = transfer.WriteAsync(new byte[] { Stx, Etx });
                    Assert.True(await Task.WhenAny(write, Task.Delay(3000)) == write, "the write lock outlived the first write");
                }
                finally
                {
                    // Releasing and joining the writer thread keeps it from outliving the transfer
                    // and the pty that the using statements dispose.
                    release.Set();
                    writer.Join();
                }
            }
        }
    }
}
