/*
 * Declares a settable callback that takes a CustomEventInfo or one of its subtypes.
 */
using System;

namespace SelviVex.Mvvm.Model
{
    public interface ICustomEvent<T> where T :CustomEventInfo
    {
        /// <summary>
        /// 自定义处理回调函数
        /// </summary>
        Action<T> CustomEvent { get; set; }
    }
}
