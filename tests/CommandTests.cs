using System.Collections.Concurrent;
using System.Text;
using CentralControlTransferLib;
using CentralControlTransferLib.Command;
using HidLib;
using Newtonsoft.Json;
using StandInServers;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Puts the test in the "serial line" collection, which disables parallel runs, because pty
    /// pairs may change the current folder.
    /// </summary>
    [Collection("serial line")]
    public class CommandTests
    {
        [Fact]
        public void BoxAnswersACommandWrittenThroughComTransfer()
        {
            using var pty = new PtyPair();
            using var box = new CentralControlBox(pty.BoxPort);
            box.Start();
            // ComTransfer is given the same start and end bytes the box frames with, so frames
            // split correctly in both directions.
            using var transfer = new ComTransfer(pty.ProgramPort, 115200, CentralControlTransferHelper.StartByte, CentralControlTransferHelper.EndByte);
            var frames = new BlockingCollection<byte[]>();
            // Each frame received is queued, so the test can wait on the answer.
            transfer.ReceiveData += frames.Add;
            Assert.True(transfer.TryOpen());

            // One display at 1920x1080 and 60 Hz; its resolution is checked again after the round
            // trip.
            var selfCheck = new SelfCheckInfo { Displays = new() { new DisplayInfo { DisplayDeviceName = "DISPLAY1", ResolutionRatio = "1920x1080", RefreshRate = 60 } } };
            var command = new CmdInfo { Cmd = Cmd.SelfCheck, Data = JsonConvert.SerializeObject(selfCheck) };
            transfer.WriteAsync(CentralControlTransferHelper.GetBytes(JsonConvert.SerializeObject(command))).Wait();

            Assert.True(frames.TryTake(out var frame, 5000));
            // The answer carries only the command, so only Cmd and frame completeness are checked.
            var answer = JsonConvert.DeserializeObject<CmdInfo>(CentralControlTransferHelper.GetCommand(frame, out bool isEntireCommand));
            Assert.True(isEntireCommand);
            Assert.Equal(Cmd.SelfCheck, answer.Cmd);
            // Received holds what the box parsed. Its Data is decoded back to show the self-check
            // payload crossed the line intact.
            Assert.True(box.Received.TryTake(out var received, 1000));
            Assert.Equal("1920x1080", JsonConvert.DeserializeObject<SelfCheckInfo>(received.Data).Displays[0].ResolutionRatio);
        }

        [Theory]
        [InlineData(new byte[] { 0x02, 0x7B, 0x7D })]
        [InlineData(new byte[] { 0x7B, 0x7D, 0x03 })]
        [InlineData(new byte[] { 0x02 })]
        public void GetCommandOnAFrameThatIsNotWhole(byte[] data)
        {
            // Each input is a frame that is not whole.
            Assert.Null(CentralControlTransferHelper.GetCommand(data, out bool isEntireCommand));
            Assert.False(isEntireCommand);
        }
    }
}
