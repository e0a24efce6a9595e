namespace CentralControlTransferLib.Command
{
    /// <summary>
    /// Commands between the program and the central control box. The box answers each command that
    /// the program sends with the same command. No command is 0.
    /// </summary>
    public enum Cmd
    {
        /// <summary>
        /// 中控请求关机，Data 为 "true" 时必须关机
        /// </summary>
        ShutDown = 1,

        /// <summary>
        /// 告诉中控是否关机，Data 为 "true" 或 "false"
        /// </summary>
        ShutDownResult = 2,

        /// <summary>
        /// 上报自检信息，Data 为 SelfCheckInfo 的 json
        /// </summary>
        SelfCheck = 3,
    }
}
