using System.Windows;

namespace SelviVex.Mvvm.Model
{
    public class SendNotifyModel : IViewModel
    {
        private IReceiveNotify _notify;

        /// <summary>
        /// Set by RegisterDataContext only when the window implements IReceiveNotify.
        /// </summary>
        internal void SetNotify(IReceiveNotify notify)
        {
            _notify = notify;
        }

        /// <summary>
        /// 获取消息实现者窗体
        /// </summary>
        /// <returns></returns>
        public Window GetWindow()
        {
            // Relies on the receiver returning a Window for NotifyKey.GetWindow.
            return this.SendNotify<Window>(NotifyKey.GetWindow);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="param">参数</param>
        /// <returns></returns>
        public T SendNotify<T>(NotifyKey key,object param=null)
        {
            // Throws if no receiver was attached. A null reply for a value-type T also throws when
            // it is cast.
            return (T)(_notify.ReceiveNotify(key, param));
        }

        /// <summary>
        /// 发送无回传消息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="param"></param>

        public void PostNotify(NotifyKey key, object param=null)
        {
            // The reply is discarded.
            this.SendNotify<object>(key, param);
        }

    }
}
