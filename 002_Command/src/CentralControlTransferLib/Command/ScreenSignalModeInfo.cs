using Newtonsoft.Json;

namespace CentralControlTransferLib.Command
{
    /// <summary>
    /// Any mode left null serializes as a JSON null unless serializer settings drop nulls.
    /// </summary>
    public class ScreenSignalModeInfo
    {
        [JsonProperty("podiumPc")]
        public HdmiOutInfo PodiumPc { get; set; } //!< podium pc HDMI OUT pos
        [JsonProperty("externalPc")]
        public HdmiOutInfo ExternalPc { get; set; } //!< external pc HDMI OUT pos
        [JsonProperty("podiumExternalPc")]
        public HdmiOutInfo PodiumExternalPc { get; set; } //!< podium and external pc HDMI OUT pos
    }
}
