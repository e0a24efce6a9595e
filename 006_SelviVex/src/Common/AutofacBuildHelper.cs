/*
 * Builds the Autofac container from the settings file next to the executable and publishes it
 * through AutofacLocator, so code outside constructor injection can still resolve services.
 */
using System;
using System.IO;
using Autofac;
using SelviVex.Extensions;
using SelviVex.Model;
using SelviVex.ServiceLocator;
using SelviVex.ViewModel;

namespace SelviVex.Common
{
    public static class AutofacBuildHelper
    {
        /// <summary>
        /// 设置文件，与程序放在一起
        /// </summary>
        private const string AppSettingFile = "AppSetting.json";

        /// <summary>
        /// Builds the container: the settings, one UpdateHelper, DeviceHelper and SelfCheckHelper,
        /// and the view models; configure, when given, adds registrations. Sets AutofacLocator.
        /// </summary>
        public static IContainer InitContainer(Action<ContainerBuilder> configure)
        {
            var builder = new ContainerBuilder();
            var appSettingInfo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppSettingFile).JsonDeserializeObjectFromFile<AppSettingInfo>();
            builder.RegisterInstance(appSettingInfo);
            // With SingleInstance, every resolve returns one shared helper, while each view model
            // below is created anew on every resolve.
            builder.RegisterType<UpdateHelper>().SingleInstance();
            builder.RegisterType<DeviceHelper>().SingleInstance();
            builder.RegisterType<SelfCheckHelper>().SingleInstance();
            builder.RegisterType<MainViewModel>();
            builder.RegisterType<AboutViewModel>();
            builder.RegisterType<ShutDownViewModel>();
            // These registrations run after the defaults, so a registration for the same service
            // here takes precedence over the default one.
            configure?.Invoke(builder);

            var container = builder.Build();
            // The locator hands back this same built container on every call.
            AutofacLocator.SetLocatorProvider(() => container);
            return container;
        }
    }
}
