using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelviVex.Mvvm.Model
{
    /// <summary>
    /// 视图模型基类，属性改变时通知界面
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value changes; returns whether it did.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
