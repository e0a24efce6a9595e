/*
 * Holds one integer per CPU HDMI output under camelCase Json.NET keys; ScreenSignalModeInfo reuses
 * it once per PC source, and no value range is checked.
 */
using Newtonsoft.Json;

namespace CentralControlTransferLib.Command
{
    public class HdmiOutInfo
    {
        [JsonProperty("hdmiOut1")]
        public int HdmiOut1 { get; set; }//!< CPU HDMI_OUT_1
        [JsonProperty("hdmiOut2")]
        public int HdmiOut2 { get; set; }//!< CPU HDMI_OUT_2
        [JsonProperty("hdmiOut3")]
        public int HdmiOut3 { get; set; }//!< CPU HDMI_OUT_3
        [JsonProperty("hdmiOut4")]
        public int HdmiOut4 { get; set; }//!< CPU HDMI_OUT_4
    }
}
