/*
 * Holds one application setting, serialized to JSON under the key updateName.
 */
using Newtonsoft.Json;
using SelviVex.Mvvm.Model;

namespace SelviVex.Model
{
    public class AppSettingInfo
    {
        [JsonProperty("updateName")]
        public string UpdateName { get; set; }
    }
	
}
