using System;
using Autofac;

namespace Update.ServiceLocator
{
    public static class AutofacLocator
    {
        private static Lazy<IContainer> _container;

        public static IContainer Current
        {
            get => _container?.Value;
        }

        public static void SetLocatorProvider(Func<IContainer> container)
        {
            _container = new Lazy<IContainer>(container);
        }

        public static T ResolveScope<T>(this IContainer container)
        {
            using var scope = container.BeginLifetimeScope();
            return scope.Resolve<T>();
        }
    }


}
