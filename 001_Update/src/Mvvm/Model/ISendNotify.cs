/*
 * Declares a settable SendNotifyModel for objects that send notifications.
 */
namespace Update.Mvvm.Model
{
    public interface ISendNotify
    {
        /// <summary>
        /// 消息模型
        /// </summary>
        SendNotifyModel NotifyModel { get; set; }
    }
}
