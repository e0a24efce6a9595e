/*
 * Holds the whole update flow behind the window's bindings. GetUpdateResult fetches the update
 * description and stores it. ChangeUpdateStep moves the UpdateStep state, and fills the display
 * fields when it enters ShowUpdateHint. StartUpdate starts the unzip helper, closes the configured
 * programs, then unzips an already downloaded package or downloads it first, and finally records
 * the new version. Each failure uploads a message through UploadError and sets the Error step.
 * After the view closes, the step it reached decides whether the main programs are closed or
 * started.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors.Core;
using UnzipModel;
using Update.Common;
using Update.Log;
using Update.Model;
using Update.Mvvm.Model;
using Update.Service.IService;
using Update.Unzip;

namespace Update.ViewModels
{
    public class UpdateViewModel : ViewModelBase, IViewClose, IViewLoaded, IViewCloseCompleted, IViewClosing
    {
        private readonly IConfigService _configService;
        private readonly UnzipClient _unzipClient;
        private readonly UpdateConfigInfo _updateConfigInfo;
        private readonly UploadError _uploadError;
        private string _curVersion;
        private int _downloadPercent;
        private string _fileSizeStr;
        private bool _isMustUpdate;
        private string _newVersion;
        private string _unzipFileName;
        private int _unzipPercent;

        /// <summary>
        /// Set only when GetUpdateResult sees status 0 with a result. StartUpdate, DownloadFileOnly
        /// and UnzipFile read its members directly, so they depend on that Success result having
        /// come first.
        /// </summary>
        private UpdateFileInfo _updateFileInfo;
        private string _updateHint;
        private UpdateStep _updateStep;
        private string _tordenexWebsite;
        private string _programTitle;

        /// <summary>
        /// The config is read once here and handed to UploadError before any upload can happen. The
        /// four commands are bound to the methods below.
        /// </summary>
        public UpdateViewModel(UploadError uploadError, IConfigService configService, UnzipClient unzipClient)
        {
            _uploadError = uploadError;
            _configService = configService;
            _unzipClient = unzipClient;
            _updateConfigInfo = configService.Get();
            _uploadError.InitUrl(_updateConfigInfo);
            UpdateCommand = new ActionCommand(StartUpdate);
            JumpWebsiteCommand = new ActionCommand(JumpWebsite);
            NotUpdateCommand = new ActionCommand(CancelUpdate);
            UpdateCompletedCommand = new ActionCommand(UpdateCompleted);
        }

        /// <summary>
        /// CancelUpdate and UpdateCompleted both close the view through this model. It starts as a
        /// DefaultCloseModel and has a public setter.
        /// </summary>
        public IViewCloseModel CloseModel { get; set; } = new DefaultCloseModel();

        public string ProgramTitle
        {
            get => _programTitle;
            set => SetProperty(ref _programTitle, value);
        }

        public bool IsMustUpdate
        {
            get => _isMustUpdate;
            set => SetProperty(ref _isMustUpdate, value);
        }

        public string FileSizeStr
        {
            get => _fileSizeStr;
            set => SetProperty(ref _fileSizeStr, value);
        }

        public string UpdateHint
        {
            get => _updateHint;
            set => SetProperty(ref _updateHint, value);
        }

        public string TordenexWebsite
        {
            get => _tordenexWebsite;
            set => SetProperty(ref _tordenexWebsite, value);
        }

        public string NewVersion
        {
            get => _newVersion;
            set => SetProperty(ref _newVersion, value);
        }

        public string CurVersion
        {
            get => _curVersion;
            set => SetProperty(ref _curVersion, value);
        }

        public string UnzipFileName
        {
            get => _unzipFileName;
            set => SetProperty(ref _unzipFileName, value);
        }

        public int UnzipPercent
        {
            get => _unzipPercent;
            set => SetProperty(ref _unzipPercent, value);
        }

        public int DownloadPercent
        {
            get => _downloadPercent;
            set => SetProperty(ref _downloadPercent, value);
        }

        public UpdateStep UpdateStep { get => _updateStep; set => SetProperty(ref _updateStep, value); }

        public ICommand UpdateCommand { get; set; }
        public ICommand JumpWebsiteCommand { get; set; }
        public ICommand NotUpdateCommand { get; set; }
        public ICommand UpdateCompletedCommand { get; set; }

        /// <summary>
        /// Runs after the view has closed. Closing on the hint step of a mandatory update closes
        /// the configured programs. Closing after a finished update starts the main programs. In
        /// every case the updater then shuts down.
        /// </summary>
        public async void CloseCompleted()
        {
            if (UpdateStep == UpdateStep.ShowUpdateHint && IsMustUpdate) await CloseMainProgram();
            if (UpdateStep == UpdateStep.UpdateCompleted) await StartMainProgram();
            ShutDown();
        }

        public void Loaded()
        {
            TordenexWebsite = _updateConfigInfo.TordenexWebsite;
            CurVersion = UpdateHelper.GetVersionShow(_updateConfigInfo.ShowVersion);
            ProgramTitle = ConfigurationManager.AppSettings["programTitle"];
        }

        /// <summary>
        /// UseShellExecute lets the shell open the address. Any failure is logged and not rethrown.
        /// </summary>
        private void JumpWebsite()
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = TordenexWebsite,
                    UseShellExecute = true
                });
            }
            catch (Exception exception)
            {
                LogHelper.Error(exception);
            }
        }

        public void ChangeUpdateStep(UpdateStep updateStep)
        {
            // The display fields are loaded before UpdateStep changes, so anything bound to the
            // new step already sees the new version, notes and size.
            if (updateStep == UpdateStep.ShowUpdateHint) LoadUpdateResult();
            UpdateStep = updateStep;
        }

        /// <summary>
        /// Returns false both when Start reports false and when it throws, and uploads an error in
        /// either case. Callers only need to test the bool.
        /// </summary>
        private async Task<bool> StartUnzip()
        {
            try
            {
                var isStart = await _unzipClient.Start();
                if (!isStart)
                {
                    await _uploadError.Upload("启动解压程序失败");
                }
                return isStart;
            }
            catch (Exception e)
            {
                await _uploadError.Upload("启动解压程序失败", e);
                return false;
            }
        }

        /// <summary>
        /// Order matters. The unzip helper is started before CloseMainProgram, whose second pass
        /// asks it to kill processes, and before any unzip. A package the config service reports as
        /// downloaded is unzipped directly. Otherwise DownloadFile fetches it and then unzips it.
        /// </summary>
        public async void StartUpdate()
        {
            if (!await StartUnzip())
            {
                ChangeUpdateStep(UpdateStep.Error);
                return;
            }

            if (!await CloseMainProgram())
            {
                ChangeUpdateStep(UpdateStep.Error);
                return;
            }

            var downloadFileInfo = GetDownloadFileInfo();
            if (downloadFileInfo.IsDownload)
                await UnzipFile(downloadFileInfo.FilePath);
            else
                await DownloadFile();
        }

        public void CancelUpdate()
        {
            CloseModel.Close();
        }

        public async Task StartMainProgram()
        {
            var startPrograms = _configService.Get().StartPrograms;
            // A null or empty list means there is nothing to start.
            if (startPrograms == null || startPrograms.Length == 0) return;
            foreach (var startProgram in startPrograms)
            {
                // Each entry is resolved against the main run directory and made absolute before
                // it is passed to the unzip helper. A failed start is uploaded, and the loop still
                // tries the remaining entries.
                var runName = Path.Combine(UpdateHelper.GetMainRunDir(), startProgram);
                runName = Path.GetFullPath(runName);
                var unZipReceiveInfo = await _unzipClient.StartProgram(runName);
                if (!unZipReceiveInfo.IsSuccess)
                {
                    await _uploadError.Upload($"启动主程序失败：{runName},{unZipReceiveInfo.ErrorMsg}");
                }
            }
        }

        /// <summary>
        /// Works in two passes. Running processes from ClosePrograms are killed directly, and any
        /// that survive are handed to the unzip helper to kill. It returns true as soon as nothing
        /// is left. Example: three running, two killed directly, the third killed by the helper
        /// gives true. Names still left after both passes are joined with commas, uploaded, and
        /// false is returned.
        /// </summary>
        private async Task<bool> CloseMainProgram()
        {
            var closePrograms = UpdateHelper.GetRunningPrograms(_updateConfigInfo.ClosePrograms).ToArray();
            closePrograms = UpdateHelper.KillProgram(closePrograms).ToArray();
            if (!closePrograms.Any()) return true;
            closePrograms = (await UpdateHelper.KillProgramFormUnzip(_unzipClient, closePrograms)).ToArray();
            if (!closePrograms.Any()) return true;
            await _uploadError.Upload("关闭进程失败，" + string.Join(",", closePrograms));
            return false;
        }

        public DownloadFileInfo GetDownloadFileInfo()
        {
            return _configService.GetDownloadFileInfo(_updateFileInfo);
        }

        public void ShutDown()
        {
            UpdateHelper.ShutDown();
        }

        private void UpdateDownloadPercent(int percent)
        {
            DownloadPercent = percent;
        }

        /// <summary>
        /// Switches to the DownloadFile step before the transfer starts. On success it unzips;
        /// otherwise it sets Error, since DownloadFileOnly has already uploaded the message.
        /// </summary>
        private async Task DownloadFile()
        {
            ChangeUpdateStep(UpdateStep.DownloadFile);
            var (downloadResult, downloadFileInfo) = await DownloadFileOnly();
            if (downloadResult)
                await UnzipFile(downloadFileInfo.FilePath);
            else
                ChangeUpdateStep(UpdateStep.Error);
        }

        /// <summary>
        /// Clears the download folder before creating the new file entry. Only a successful
        /// download saves that entry through the config service. On failure the message is
        /// uploaded, and the unsaved entry is still returned together with false.
        /// </summary>
        public async Task<(bool,DownloadFileInfo)> DownloadFileOnly()
        {
            _configService.ClearDownloadDir();
            var downloadFileInfo = _configService.CreateDownloadFileInfo(_updateFileInfo);
            var filePath = downloadFileInfo.FilePath;
            var url = UpdateConfigHelper.GetDownloadFileUrl(_updateConfigInfo, _updateFileInfo.AttachmentId);
            var (isTrue, failMsg) = await UpdateHelper.DownloadUpdateFile(
                url,
                filePath, _updateFileInfo.FileSize, UpdateDownloadPercent);
            if (!isTrue)
                await _uploadError.Upload(failMsg);
            else
                _configService.SaveDownloadFileInfo(downloadFileInfo);

            return (isTrue,downloadFileInfo);
        }

        /// <summary>
        /// Three stages in order: unzip with progress reported through UpdateUnzipPercent, record
        /// the new version code, then clear the download folder. A failure in either of the first
        /// two uploads its message, sets Error and stops. If unzip fails, the version stays
        /// unchanged and the package stays in the download folder.
        /// </summary>
        private async Task UnzipFile(string downloadFilePath)
        {
            ChangeUpdateStep(UpdateStep.UnZipFile);
            var (isTrue, failMsg) = await UpdateHelper.UnzipFile(_unzipClient, downloadFilePath, UpdateUnzipPercent);
            if (!isTrue)
            {
                await _uploadError.Upload(failMsg);
                ChangeUpdateStep(UpdateStep.Error);
                return;
            }
            (isTrue, failMsg) = await _configService.ChangeVersion(_updateFileInfo.NewesProVersionCode);
            if (!isTrue)
            {
                await _uploadError.Upload(failMsg);
                ChangeUpdateStep(UpdateStep.Error);
                return;
            }
            _configService.ClearDownloadDir();
            ChangeUpdateStep(UpdateStep.UpdateCompleted);
        }

        private void UpdateCompleted()
        {
            CloseModel.Close();
        }

        /// <summary>
        /// Unzip progress callback; each report updates both the percent and the file name shown.
        /// </summary>
        private void UpdateUnzipPercent(int percent, string fileName)
        {
            UnzipPercent = percent;
            UnzipFileName = fileName;
        }

        /// <summary>
        /// Status 0 with a non-null Result stores that result and returns Success. Status 2 returns
        /// NoRefresh. Status 0 with a null Result, any other status, a null parse result, or an
        /// exception all return Error. Only the exception is uploaded, together with the url.
        /// </summary>
        public async Task<UpdateStatus> GetUpdateResult()
        {
            var url = UpdateConfigHelper.GetUpdateInfoUrl(_updateConfigInfo);
            try
            {
                var result = await WebRequestHelper.QueryStrGetWebService(url);
                LogHelper.Info($"获取更新信息:\r\n{result}");
                var updateResult = result.JsonFromString<ResponseBase<UpdateFileInfo>>();
                switch (updateResult?.Status)
                {
                    case 0:
                        if (updateResult.Result == null) break;
                        _updateFileInfo = updateResult.Result;
                        return UpdateStatus.Success;
                    case 2:
                        return UpdateStatus.NoRefresh;
                }
            }
            catch (Exception e)
            {
                await _uploadError.Upload(url,e);
            }
            return UpdateStatus.Error;
        }

        /// <summary>
        /// Null-conditional access means that, with no stored update info, nulls are passed to the
        /// UpdateHelper formatters instead of throwing here.
        /// </summary>
        private void LoadUpdateResult()
        {
            NewVersion = UpdateHelper.GetVersionShow(_updateFileInfo?.NewesProVersionCode);
            UpdateHint = _updateFileInfo?.ChangeNote;
            FileSizeStr = UpdateHelper.GetByteSizeStr(_updateFileInfo?.FileSize);
            IsMustUpdate = UpdateHelper.GetIsMustUpdate(_updateFileInfo);
        }

        /// <summary>
        /// True only in the UnZipFile step. Every other step, DownloadFile included, gives false.
        /// </summary>
        public bool IsCancelCloseView()
        {
            return UpdateStep == UpdateStep.UnZipFile;
        }
    }
}
