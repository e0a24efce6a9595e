/*
 * Holds the self-check report whose JSON the SelfCheck command carries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CentralControlTransferLib.Command
{
    /// <summary>
    /// 自检信息
    /// </summary>
    public class SelfCheckInfo
    {
        [JsonProperty("displays")]
        public List<DisplayInfo> Displays { get; set; }
    }
}
