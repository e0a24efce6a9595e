namespace UnzipModel
{
    public class FileMoveInfo
    {
        /// <summary>
        /// 源文件路径
        /// </summary>
        public string SrcPath { get; set; }

        /// <summary>
        /// 目标文件路径
        /// </summary>
        public string DstPath { get; set; }
    }
}
