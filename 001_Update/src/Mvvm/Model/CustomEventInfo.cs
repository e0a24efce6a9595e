/*
 * Holds one string Key naming a received event.
 */
namespace Update.Mvvm.Model
{
    public class CustomEventInfo
    {
        /// <summary>
        /// 接收的事件key
        /// </summary>
        public string Key
        {
            get; set;
        }
    }
}
