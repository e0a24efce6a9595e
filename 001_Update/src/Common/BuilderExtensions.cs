/*
 * Builds the updater's Autofac container and publishes it through AutofacLocator. InitContainer
 * runs the steps in order: create the builder, add the registrations, add the update config,
 * build, then hand the result to the locator.
 */
using System.Threading;
using Autofac;
using Update.Log;
using Update.Model;
using Update.Service;
using Update.Service.IService;
using Update.ServiceLocator;
using Update.UpdateHandel;
using Update.Unzip;
using Update.ViewModels;

namespace Update.Common
{
    static class BuilderExtensions
    {
        public static IContainer InitContainer()
        {
            return CreateBuilder().ConfigureBuilder().ConfigUpdateInfo().Build().SetLocatorProvider();
        }

        /// <summary>
        ///  配置init以及view信息，统一管理
        /// </summary>
        private static ContainerBuilder ConfigureBuilder(this ContainerBuilder builder)
        {
            builder.RegisterType<UpdateViewModel>().SingleInstance();

            // The context is read once, when InitContainer runs, so it belongs to the calling
            // thread; on a thread without one, the registered value is null.
            var syncContext = SynchronizationContext.Current;
            builder.Register(c => { return syncContext; }).SingleInstance();

            // Update handlers are chosen by UpdateType key at resolve time, and because they are
            // not SingleInstance, each resolution creates a new one.
            builder.RegisterType<AutoUpdate>().Keyed<AbstractUpdate>(UpdateType.Auto);
            builder.RegisterType<ManualUpdate>().Keyed<AbstractUpdate>(UpdateType.Manual);

            builder.RegisterType<UploadError>().SingleInstance();
            builder.RegisterType<UnzipClient>().SingleInstance();

            builder.RegisterType<ConfigService>().As<IConfigService>();

            return builder;
        }

        private static IContainer SetLocatorProvider(this IContainer container)
        {
            AutofacLocator.SetLocatorProvider(() => container);
            return container;
        }

        private static ContainerBuilder ConfigUpdateInfo(this ContainerBuilder builder)
        {
            // Registers only the INI values, read on first resolve; the addresses and program
            // lists are filled in by ConfigService.Get instead.
            builder.Register(c => UpdateConfigHelper.GetConfigInfo()).SingleInstance();
            return builder;
        }

        private static ContainerBuilder CreateBuilder()
        {
            return new ContainerBuilder();
        }
    }
}
