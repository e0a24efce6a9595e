/*
 * Lets a view model call into its window through the IReceiveNotify set by RegisterDataContext,
 * and casts the reply.
 */
using System.Windows;

namespace Update.Mvvm.Model
{
    public class SendNotifyModel : IViewModel
    {
        private IReceiveNotify _notify;

        internal void SetNotify(IReceiveNotify notify)
        {
            _notify = notify;
        }

        #region 基本执行方法

        public Window GetWindow()
        {
            return this.SendNotify<Window>(NotifyKey.GetWindow);
        }

        public T SendNotify<T>(NotifyKey key, object param = null)
        {
            // SetNotify must run first. The reply is cast to T, so a mismatched type throws.
            return (T)_notify.ReceiveNotify(key, param);
        }

        public void PostNotify(NotifyKey key, object param = null)
        {
            this.SendNotify<object>(key, param);
        }

        #endregion
    }
}
