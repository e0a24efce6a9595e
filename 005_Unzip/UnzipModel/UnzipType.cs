namespace UnzipModel
{
    /// <summary>
    /// 解压程序的命令类型
    /// </summary>
    public enum UnzipType
    {
        /// <summary>
        /// 移动文件
        /// </summary>
        MoveFile,
        /// <summary>
        /// 结束进程
        /// </summary>
        KillProgram,
        /// <summary>
        /// 启动程序
        /// </summary>
        StartProgram,
        /// <summary>
        /// 删除文件夹
        /// </summary>
        DeleteDirectory,
        /// <summary>
        /// 修改版本文件
        /// </summary>
        UpdateVersionFile
    }
}
