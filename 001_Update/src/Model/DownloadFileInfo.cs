/*
 * Record of one downloaded package: its version, file id and local zip path, kept in
 * downloadFile.ini by ConfigService.
 */
namespace Update.Model
{
    public class DownloadFileInfo
    {
        public string Version
        {
            get; set;
        }

        public string FilePath
        {
            get; set;
        }

        public string FileId
        {
            get; set;
        }

        public bool IsDownload
        {
            get; set;
        }
    }
}
