/*
 * Carries a single full path for one helper command.
 */
namespace UnzipModel
{
    public class ProgramInfo
    {
        /// <summary>
        /// 程序或文件夹的完整路径
        /// </summary>
        public string FileName { get; set; }
    }
}
