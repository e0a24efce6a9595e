/*
 * Declares a receiver that answers a NotifyKey request by returning an object.
 */
namespace Update.Mvvm.Model
{
    /// <summary>
    /// 接收通知
    /// </summary>
   public interface IReceiveNotify
    {
        object ReceiveNotify(NotifyKey key, object param = null);
    }
}
