using Autofac;
using System;

namespace SelviVex.ServiceLocator
{
    /// <summary>
    /// Autofac服务定位
    /// </summary>
    public static class AutofacLocator
    {
        /// <summary>
        /// Null until SetLocatorProvider is called, so Current returns null before then.
        /// </summary>
        static Lazy<IContainer> _container;

        /// <summary>
        /// 获取注册容器
        /// </summary>

        public static IContainer Current
        {
            get
            {
                return _container?.Value;
            }
        }

        

        /// <summary>
        /// 设置默认
        /// </summary>
        /// <param name="container"></param>
        public static void SetLocatorProvider(Func<IContainer> container)
        {
            // The factory runs only on the first access to Current. Calling this again replaces
            // the container that later accesses get.
            _container = new Lazy<IContainer>(container);
        }

        /// <summary>
        /// 解决域范围对象作用
        /// </summary>
        public static T ResolveScope<T>(this IContainer container)
        {
            // The child scope ends with the container, so the instance stays usable until then.
            var scope = container.BeginLifetimeScope();
            container.Disposer.AddInstanceForDisposal(scope);
            return scope.Resolve<T>();
        }
    }


}
