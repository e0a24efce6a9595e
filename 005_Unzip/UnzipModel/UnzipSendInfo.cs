namespace UnzipModel
{
    /// <summary>
    /// One command sent to the helper; only the info that goes with Type is read.
    /// </summary>
    public class UnzipSendInfo
    {
        public UnzipType Type { get; set; }

        public ProgramInfo ProgramInfo { get; set; }

        public FileMoveInfo FileMoveInfo { get; set; }

        public ChangeVersionInfo ChangeVersionInfo { get; set; }
    }
}
