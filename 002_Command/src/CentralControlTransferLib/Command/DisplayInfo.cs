/*
 * Holds one display's settings for JSON exchange through Json.NET's camelCase keys; the resolution
 * is kept as free text and the refresh rate as an integer.
 */
using Newtonsoft.Json;

namespace CentralControlTransferLib.Command
{
    public class DisplayInfo
    {
        [JsonProperty("displayDeviceName")]
        public string DisplayDeviceName { get; set; }//!< 디스플레이 디바이스명
        [JsonProperty("resolutionRatio")]
        public string ResolutionRatio { get; set; } //!< 해상도비 1920x1080 또는 1280x1024
        [JsonProperty("refreshRate")]
        public int RefreshRate { get; set; } //!< 주사율 60 또는 50
    }
}
