/*
 * Static access to the container built by BuilderExtensions; Current is null until
 * SetLocatorProvider runs.
 */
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
            // The factory runs on the first read of Current, and that result is returned from then
            // on.
            _container = new Lazy<IContainer>(container);
        }

        public static T ResolveScope<T>(this IContainer container)
        {
            // The scope ends with the container, so the instance stays usable until then.
            var scope = container.BeginLifetimeScope();
            container.Disposer.AddInstanceForDisposal(scope);
            return scope.Resolve<T>();
        }
    }


}
