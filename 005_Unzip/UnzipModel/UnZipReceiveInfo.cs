namespace UnzipModel
{
    /// <summary>
    /// The helper's reply to one command.
    /// </summary>
    public class UnZipReceiveInfo
    {
        public UnzipType Type { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMsg { get; set; }
    }
}
