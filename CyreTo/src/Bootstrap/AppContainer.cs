/*
 * Builds one static Autofac container holding the app's view models, sections, services and
 * repository, and resolves objects from it. RegisterDependencies must run before either Resolve
 * overload. Until then the container field is null, so a Resolve call fails inside its try block,
 * and the error is logged and rethrown. Calling RegisterDependencies again replaces the container.
 */
using Autofac;
using CyreTo.Contracts.Repository;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Repository;
using CyreTo.Services.Data;
using CyreTo.Services.General;
using CyreTo.ViewModels;
using System;

namespace CyreTo.Bootstrap
{
    public class AppContainer
    {
        private static IContainer _container;

        public static void RegisterDependencies()
        {
            var builder = new ContainerBuilder();

            // Types registered without As can be resolved only as their own concrete class. Under
            // Autofac's default lifetime, each Resolve builds a new instance.
            builder.RegisterType<LoginViewModel>();
            builder.RegisterType<MainViewModel>();
            builder.RegisterType<HomeViewModel>();
            builder.RegisterType<OrderCurrentViewModel>();
            builder.RegisterType<OrderDetailsViewModel>();
            builder.RegisterType<OrderHistoryViewModel>();
            builder.RegisterType<RegisterViewModel>();
            builder.RegisterType<RegisterAddressDetailsViewModel>();
            builder.RegisterType<RegisterAddressListViewModel>();
            builder.RegisterType<CartAddressViewModel>();
            builder.RegisterType<ZoomViewModel>();
            builder.RegisterType<SearchViewModel>();
            builder.RegisterType<WebFormPaymentViewModel>();
            builder.RegisterType<CartAddressEditViewModel>();
            builder.RegisterType<ItemDetailViewModel>();
            builder.RegisterType<FilterItemsViewModel>();
            builder.RegisterType<WebFormViewModel>();
            builder.RegisterType<SettingsViewModel>();
            builder.RegisterType<DrawerMenuViewSection>();
            builder.RegisterType<ChangeLanguageViewModel>();
            builder.RegisterType<CartPaymentSuccessViewModel>();
            builder.RegisterType<LensCategoryViewModel>();

            builder.RegisterType<CatalogDataService>().As<ICatalogDataService>();

            builder.RegisterType<TabCartSection>().As<ITabCartSection>();
            // DrawerMenuViewSection is also registered as itself above, so resolving the class and
            // resolving this interface give separate instances.
            builder.RegisterType<DrawerMenuViewSection>().As<IDrawerMenuViewSection>();

            builder.RegisterType<ConnectionService>().As<IConnectionService>();
            builder.RegisterType<NavigationService>().As<INavigationService>();
            builder.RegisterType<AuthenticationService>().As<IAuthenticationService>();
            builder.RegisterType<DialogService>().As<IDialogService>();
            builder.RegisterType<PhoneService>().As<IPhoneService>();
            builder.RegisterType<SettingsService>().As<ISettingsService>();
            builder.RegisterType<TabHomeSection>().As<ITabHomeSection>();
            builder.RegisterType<TabProfileSection>().As<ITabProfileSection>();
            builder.RegisterType<TabPromotionSection>().As<ITabPromotionSection>();

            builder.RegisterType<GenericRepository>().As<IGenericRepository>();

            // Registrations made on the builder after this call do not reach the container.
            _container = builder.Build();
        }

        /// <summary>
        /// For an unregistered type Autofac throws. The exception is written to the console and
        /// rethrown with a bare throw, so its original stack trace is kept.
        /// </summary>
        public static object Resolve(Type typeName)
        {
            try
            {
                return _container.Resolve(typeName);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Generic form of the same lookup, with the same log-and-rethrow handling. T must be a
        /// registered concrete type or one of the interfaces mapped with As.
        /// </summary>
        public static T Resolve<T>()
        {
            try
            {
                return _container.Resolve<T>();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
