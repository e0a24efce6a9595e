using System.Collections.Generic;
using System.IO;
using AlreRa;
using AlreRa.LINQToJson;
using Newtonsoft.Json;
using StandInServers;
using Xunit;

namespace Tests
{
    public class AlreRaTests
    {
        [Fact]
        public void RecordsReachTheCollectorWithTheirProductFields()
        {
            // The temp folder serves only as the package folder; only the collector endpoint is
            // used here.
            using var collector = new UpdateCenter(TestHost.FreePort(), Path.GetTempPath());
            collector.Start();
            TestHost.SetAppSetting("garmeNixServiceUrl", collector.Address + "/collector");
            GarmeNixExtensions.JsonConvert = JsonConvert.SerializeObject;
            var consumer = new ServerConsumer(5);
            var analytics = new YNDataAnalytics(consumer, ProductLine.Tordenex, "SelviVex", "1000000001");

            analytics.Track("ViewShow", new Dictionary<string, object> { ["viewName"] = "MainView", ["title"] = "主界面" });
            // Flush pushes the queued record, and TryTake then waits up to five seconds for it to
            // be decoded.
            consumer.Flush();

            Assert.True(collector.Records.TryTake(out var record, 5000));
            Assert.Equal("ViewShow", (string)record["event"]);
            Assert.Equal("Tordenex", (string)record["productLine"]);
            Assert.Equal("SelviVex", (string)record["productCode"]);
            Assert.Equal("1000000001", (string)record["productVersion"]);
            Assert.Equal("主界面", (string)record["properties"]["title"]);
        }

        [Fact]
        public void ABatchThatFailedIsKeptAcrossRunsAndPostedAfterALaterSuccess()
        {
            // Removes any file left by an earlier run, so the later existence check shows that
            // this test's Close wrote it.
            if (File.Exists(FailDataHelper.FilePath)) File.Delete(FailDataHelper.FilePath);
            GarmeNixExtensions.JsonConvert = JsonConvert.SerializeObject;
            // Nothing listens on this port yet, so the first consumer's post fails.
            int port = TestHost.FreePort();
            TestHost.SetAppSetting("garmeNixServiceUrl", $"http://127.0.0.1:{port}/collector");

            // The collector is down: the batch is kept, and Close writes it for the next run.
            var first = new ServerConsumer(5);
            first.Send(new Dictionary<string, object> { ["event"] = "kept" });
            first.Flush();
            first.Close();
            Assert.True(File.Exists(FailDataHelper.FilePath));

            // The collector now starts on the same port, so the second consumer's posts succeed.
            using var collector = new UpdateCenter(port, Path.GetTempPath());
            collector.Start();
            var second = new ServerConsumer(5);
            second.Send(new Dictionary<string, object> { ["event"] = "new" });
            second.Flush();

            // The new record must arrive first. The kept one is expected after it and is given up
            // to 20 seconds.
            Assert.True(collector.Records.TryTake(out var record, 5000));
            Assert.Equal("new", (string)record["event"]);
            Assert.True(collector.Records.TryTake(out record, 20000));
            Assert.Equal("kept", (string)record["event"]);
        }

        [Fact]
        public void IniHelperReadsAValueAndGivesEmptyForWhatIsMissing()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // A file that does not exist gives an empty string, not an exception.
            Assert.Equal("", IniHelper.ReadValue(path, "PreUpdateInfo", "ProductCode"));
            // The same key sits in another section and must not be picked. The spaces around "
            // ProductCode = SelviVex " must be trimmed to "SelviVex".
            File.WriteAllText(path, "[Other]\nProductCode=x\n\n[PreUpdateInfo]\n ProductCode = SelviVex \n");
            try
            {
                Assert.Equal("SelviVex", IniHelper.ReadValue(path, "PreUpdateInfo", "ProductCode"));
                // A missing section and a missing key both give an empty string.
                Assert.Equal("", IniHelper.ReadValue(path, "Missing", "ProductCode"));
                Assert.Equal("", IniHelper.ReadValue(path, "PreUpdateInfo", "ProductVersion"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
