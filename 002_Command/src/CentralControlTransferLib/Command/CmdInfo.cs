using Newtonsoft.Json;

namespace CentralControlTransferLib.Command
{
    /// <summary>
    /// One command with its payload; its JSON is what a frame carries.
    /// </summary>
    public class CmdInfo
    {
        [JsonProperty("cmd")]
        public Cmd Cmd { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
