/*
 * Exercises the SelviVex side against a central control box over pseudo-terminal serial lines and
 * against an in-memory transfer, then checks container lifetimes, settings files and the
 * self-update copy. Tests in the nested Box class share the "serial line" collection, so xUnit
 * runs them one after another. Events and box messages are drained from BlockingCollections with
 * timeouts, so a missing message fails the test instead of hanging it. The update test works in
 * fixed folders under the application base directory and removes them in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using CentralControlTransferLib;
using CentralControlTransferLib.Command;
using HidLib;
using Newtonsoft.Json;
using SelviVex.Common;
using SelviVex.Extensions;
using SelviVex.Model;
using SelviVex.ServiceLocator;
using StandInServers;
using Xunit;

namespace Tests
{
    public class SelviVexTests
    {
        [Collection("serial line")]
        public class Box
        {
            [Fact]
            public async Task DeviceHelperLinksToTheBox()
            {
                var device = new DeviceHelper();
                var shutDowns = new BlockingCollection<bool>();
                // The BlockingCollection lets the test thread wait, with a timeout, for each flag
                // the event delivers.
                device.ShutDown += (sender, isMust) => shutDowns.Add(isMust);
                // The self check is reported before the box opens, and the box is not there yet.
                device.SendSelfCheck(new SelfCheckInfo { Displays = new List<DisplayInfo> { new DisplayInfo { DisplayDeviceName = "DISPLAY1", ResolutionRatio = "1920x1080", RefreshRate = 60 } } });
                device.Start();
                await Task.Delay(500);

                // The pair and the box are created only after Start and a half-second pause, so
                // the device must still reach a port that appears later.
                using var pty = new PtyPair(asCurrentFolder: true);
                using var box = new CentralControlBox(pty.BoxPort);
                box.Start();

                // Up to ten seconds are allowed for the self check sent before Start to reach the
                // box.
                Assert.True(box.Received.TryTake(out var selfCheck, 10000));
                Assert.Equal(Cmd.SelfCheck, selfCheck.Cmd);
                Assert.Equal("1920x1080", JsonConvert.DeserializeObject<SelfCheckInfo>(selfCheck.Data).Displays[0].ResolutionRatio);

                // Both flag values are sent in turn, and each must arrive unchanged as isMust:
                // true, then false.
                box.SendShutDown(true);
                Assert.True(shutDowns.TryTake(out bool isMust, 5000));
                Assert.True(isMust);
                box.SendShutDown(false);
                Assert.True(shutDowns.TryTake(out isMust, 5000));
                Assert.False(isMust);

                // Finishing under 2.5 seconds shows ShutDownZk returned on the box's answer rather
                // than by running out its wait; the box must then hold a ShutDownResult whose data
                // is "true".
                var stopwatch = Stopwatch.StartNew();
                await device.ShutDownZk(true);
                Assert.True(stopwatch.ElapsedMilliseconds < 2500, "ShutDownZk waited for the timeout");
                Assert.True(box.Received.TryTake(out var result, 1000));
                Assert.Equal(Cmd.ShutDownResult, result.Cmd);
                Assert.Equal("true", result.Data);
            }

            [Fact]
            public async Task ZkHelperGivesNullWhenTheBoxDoesNotAnswer()
            {
                using var pty = new PtyPair();
                // Nothing serves the other end of this pair, so no answer ever comes back; the
                // transfer is opened before ZkHelper receives it.
                using var transfer = new ComTransfer(pty.ProgramPort, 115200, CentralControlTransferHelper.StartByte, CentralControlTransferHelper.EndByte);
                Assert.True(transfer.TryOpen());
                using var zkHelper = new ZkHelper(transfer);

                // An unanswered command yields null rather than an exception.
                Assert.Null(await zkHelper.SendCommandAsync(new CmdInfo { Cmd = Cmd.ShutDownResult, Data = "false" }));
            }
        }

        /// <summary>
        /// A line whose box answers each command twice, before the write returns.
        /// </summary>
        private class QuickBoxTransfer : ITransfer
        {
            public event Action<byte[]> ReceiveData;
            public event Action<Exception> Error;
            public event Action DeviceRemoved;
            public event Action<byte[]> ReadData;

            public bool TryOpen() => true;

            /// <summary>
            /// The written bytes are raised back as received data twice, synchronously, so an echo
            /// of the command frame arrives before the returned task completes, and a second copy
            /// follows it.
            /// </summary>
            public Task WriteAsync(byte[] data)
            {
                ReceiveData?.Invoke(data);
                ReceiveData?.Invoke(data);
                return Task.CompletedTask;
            }

            public void Dispose()
            {
            }
        }

        [Fact]
        public async Task ZkHelperTakesAnAnswerThatComesBeforeTheWriteEnds()
        {
            using var zkHelper = new ZkHelper(new QuickBoxTransfer());

            // Passes only if ZkHelper is already listening when it writes; the echoed frame
            // carries the same Cmd back.
            var answer = await zkHelper.SendCommandAsync(new CmdInfo { Cmd = Cmd.ShutDownResult, Data = "false" });
            Assert.Equal(Cmd.ShutDownResult, answer?.Cmd);
        }

        [Fact]
        public void ResolveScopeKeepsTheInstanceUntilTheContainerEnds()
        {
            // ResolveScope must return an instance that stays open after the call and is disposed
            // only with the container; a disposed MemoryStream reports CanRead as false.
            var container = AutofacBuildHelper.InitContainer(builder => builder.Register(c => new MemoryStream()));

            var stream = container.ResolveScope<MemoryStream>();
            Assert.True(stream.CanRead);
            container.Dispose();
            Assert.False(stream.CanRead);
        }

        [Fact]
        public void SettingsSaveToAPlainFileName()
        {
            // A unique name with no folder part checks that saving works when the path has no
            // directory; finally removes the file even when an assertion fails.
            var fileName = Guid.NewGuid().ToString("N") + ".json";
            try
            {
                new AppSettingInfo { UpdateName = "Update.exe" }.JsonSerializeObjectToFile(fileName);
                Assert.Equal("Update.exe", fileName.JsonDeserializeObjectFromFile<AppSettingInfo>().UpdateName);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void StartSelfUpdateCopiesUpdateTempIntoUpdateOrKeepsIt()
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var temp = Path.Combine(baseDir, "UpdateTemp");
            var update = Path.Combine(baseDir, "Update");
            var helper = new UpdateHelper(new AppSettingInfo());
            try
            {
                Directory.CreateDirectory(Path.Combine(temp, "lib"));
                File.WriteAllText(Path.Combine(temp, "Update.exe"), "new");
                File.WriteAllText(Path.Combine(temp, "lib", "a.dll"), "a");
                // A folder where a file must go makes that copy fail: everything stays staged.
                Directory.CreateDirectory(Path.Combine(update, "Update.exe"));
                // After the blocked copy the staging folder is kept, yet other files such as
                // lib/a.dll have already reached Update.
                helper.StartSelfUpdate();
                Assert.True(File.Exists(Path.Combine(temp, "Update.exe")));
                Assert.Equal("a", File.ReadAllText(Path.Combine(update, "lib", "a.dll")));

                Directory.Delete(Path.Combine(update, "Update.exe"));
                // With the blocking folder gone the copy completes and UpdateTemp is deleted.
                helper.StartSelfUpdate();
                Assert.False(Directory.Exists(temp));
                Assert.Equal("new", File.ReadAllText(Path.Combine(update, "Update.exe")));

                // Without UpdateConfig.ini in Update the result is null; ProductVersion 1000000002
                // under [PreUpdateInfo] then reads as V10.0.0000002.
                Assert.Null(UpdateHelper.GetVersionStr());
                File.WriteAllText(Path.Combine(update, "UpdateConfig.ini"), "[PreUpdateInfo]\r\nProductVersion=1000000002\r\n");
                Assert.Equal("V10.0.0000002", UpdateHelper.GetVersionStr());
            }
            finally
            {
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
                if (Directory.Exists(update)) Directory.Delete(update, true);
            }
        }
    }
}
