/*
 * Drives the Update view model against an UpdateCenter HTTP server on a free loopback port,
 * serving zip packages from a temp folder created for each test. xUnit builds a new class instance
 * per test, so the constructor points the host's appSettings at that test's server, and Dispose
 * stops it and deletes the packages. The check compares packages with version 1000000001, so only
 * higher versions count as updates. The remaining theories call UpdateHelper formatting and
 * argument parsing directly.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Autofac;
using StandInServers;
using Update.Common;
using Update.Model;
using Update.Service.IService;
using Update.ServiceLocator;
using Update.ViewModels;
using Xunit;

namespace Tests
{
    public class UpdateTests : IDisposable
    {
        private readonly string _packageDir = Path.Combine(Path.GetTempPath(), "packages-" + Guid.NewGuid().ToString("N"));
        private readonly UpdateCenter _center;

        public UpdateTests()
        {
            Directory.CreateDirectory(_packageDir);
            _center = new UpdateCenter(TestHost.FreePort(), _packageDir);
            _center.Start();
            // TestHost saves each key to the host's config file and refreshes the section, so
            // containers built later read these addresses; error logs go to the same server under
            // /errorlog.
            TestHost.SetAppSetting("cacheName", "UpdateTests");
            TestHost.SetAppSetting("centerAddress", _center.Address);
            TestHost.SetAppSetting("downloadAddress", _center.Address);
            TestHost.SetAppSetting("errorLogUplaodAddress", _center.Address + "/errorlog");
        }

        public void Dispose()
        {
            _center.Dispose();
            Directory.Delete(_packageDir, true);
        }

        /// <summary>
        /// A package of the product in UpdateConfig.ini (SelviVex, 1000000001), with a change note.
        /// </summary>
        private string AddPackage(string version)
        {
            // The version is in the zip name, and the note sits in a .txt with the same base name;
            // the check reports that note as UpdateHint.
            var path = Path.Combine(_packageDir, $"SelviVex_{version}.zip");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("SelviVex.txt").Open()))
            {
                writer.Write(version);
            }
            File.WriteAllText(Path.ChangeExtension(path, ".txt"), "修复问题 " + version);
            return path;
        }

        /// <summary>
        /// The view model and config service as App's container builds them.
        /// </summary>
        private static (UpdateViewModel, IConfigService) Build()
        {
            // Each call builds a new container, so no view model state carries over from an
            // earlier Build.
            var container = BuilderExtensions.InitContainer();
            return (container.Resolve<UpdateViewModel>(), container.Resolve<IConfigService>());
        }

        [Fact]
        public async Task CheckFindsTheNewestNewerPackage()
        {
            // With two newer packages the check must pick 1000000003, shown as v10.0.0000003 with
            // its own note, and IsMustUpdate stays false.
            AddPackage("1000000002");
            AddPackage("1000000003");
            var (model, _) = Build();

            Assert.Equal(UpdateStatus.Success, await model.GetUpdateResult());
            model.ChangeUpdateStep(UpdateStep.ShowUpdateHint);
            Assert.Equal("v10.0.0000003", model.NewVersion);
            Assert.Equal("修复问题 1000000003", model.UpdateHint);
            Assert.False(model.IsMustUpdate);
        }

        [Fact]
        public async Task CheckWithNoNewerPackageGivesNoRefresh()
        {
            // A package equal to the current version is not an update.
            AddPackage("1000000001");
            var (model, _) = Build();

            Assert.Equal(UpdateStatus.NoRefresh, await model.GetUpdateResult());
        }

        [Fact]
        public async Task UnreachableCenterGivesErrorAndUploadsIt()
        {
            // This second free port has no listener, so the version lookup fails; the error upload
            // still reaches the running center within five seconds, carrying product code, version
            // and a message naming findProVersionCode.
            TestHost.SetAppSetting("centerAddress", $"http://127.0.0.1:{TestHost.FreePort()}");
            var (model, _) = Build();

            Assert.Equal(UpdateStatus.Error, await model.GetUpdateResult());
            Assert.True(_center.ErrorLogs.TryTake(out var log, 5000));
            Assert.Equal("SelviVex", (string)log["productCode"]);
            Assert.Equal("1000000001", (string)log["productVersion"]);
            Assert.Contains("findProVersionCode", (string)log["errorMsg"]);
        }

        [Fact]
        public async Task DownloadIsRecordedAndReusedOnlyForTheSameVersionAndFile()
        {
            var package = AddPackage("1000000002");
            var (model, configService) = Build();
            Assert.Equal(UpdateStatus.Success, await model.GetUpdateResult());

            // The downloaded bytes must equal the served zip, and progress must end at 100.
            var (isSuccess, downloadFileInfo) = await model.DownloadFileOnly();
            Assert.True(isSuccess);
            Assert.Equal(File.ReadAllBytes(package), File.ReadAllBytes(downloadFileInfo.FilePath));
            Assert.Equal(100, model.DownloadPercent);
            var reused = model.GetDownloadFileInfo();
            Assert.True(reused.IsDownload);
            Assert.Equal(downloadFileInfo.FilePath, reused.FilePath);

            // The record counts only while its file exists: deleting the file turns IsDownload
            // off.
            File.Delete(downloadFileInfo.FilePath);
            Assert.False(model.GetDownloadFileInfo().IsDownload);

            (isSuccess, _) = await model.DownloadFileOnly();
            Assert.True(isSuccess);
            // Once a newer package appears and the check reruns, the earlier download no longer
            // counts because the version differs.
            AddPackage("1000000003");
            Assert.Equal(UpdateStatus.Success, await model.GetUpdateResult());
            Assert.False(model.GetDownloadFileInfo().IsDownload);
            // Removes the downloaded files so they do not carry into later tests.
            configService.ClearDownloadDir();
        }

        [Fact]
        public void ResolveScopeKeepsTheInstanceUntilTheContainerEnds()
        {
            var builder = new ContainerBuilder();
            builder.Register(c => new MemoryStream());
            var container = builder.Build();

            // The same lifetime rule for the Update project's ResolveScope extension, here on a
            // plain Autofac container.
            var stream = container.ResolveScope<MemoryStream>();
            Assert.True(stream.CanRead);
            container.Dispose();
            Assert.False(stream.CanRead);
        }

        /// <summary>
        /// The expected values fit reading the last ten digits as two, one and seven digits, with
        /// short input left-padded: 123 becomes 0000000123, hence v0.0.0000123; the twelve-digit
        /// value loses its leading 99; null gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("1000000002", "v10.0.0000002")]
        [InlineData("123", "v0.0.0000123")]
        [InlineData("991000000002", "v10.0.0000002")]
        [InlineData(null, "")]
        public void GetVersionShow(string version, string expected)
        {
            Assert.Equal(expected, UpdateHelper.GetVersionShow(version));
        }

        /// <summary>
        /// Sizes are 1024-based with two decimals: 1536 / 1024 = 1.50K, and null counts as zero
        /// bytes.
        /// </summary>
        [Theory]
        [InlineData(null, "0.00 Byte")]
        [InlineData(1536L, "1.50K")]
        [InlineData(5L * 1024 * 1024, "5.00M")]
        [InlineData(3L * 1024 * 1024 * 1024, "3.00G")]
        public void GetByteSizeStr(long? size, string expected)
        {
            Assert.Equal(expected, UpdateHelper.GetByteSizeStr(size));
        }

        /// <summary>
        /// Only the ManualUpdate argument selects Manual; no arguments or any other value give
        /// Auto.
        /// </summary>
        [Theory]
        [InlineData(new string[0], UpdateType.Auto)]
        [InlineData(new[] { "ManualUpdate" }, UpdateType.Manual)]
        [InlineData(new[] { "other" }, UpdateType.Auto)]
        public void GetUpdateType(string[] args, UpdateType expected)
        {
            Assert.Equal(expected, args.GetUpdateType());
        }
    }
}
