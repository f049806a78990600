/*
 * Startup for the app: the constructor picks the UI language from saved application properties,
 * applies it to resource lookup, sets Android keyboard resizing, loads the XAML and registers
 * caching and dependency services. OnStart then awaits navigation setup before starting OneSignal
 * push notifications, whose callbacks show or log incoming messages and store the device id in a
 * global. Registration runs in the constructor, so the container is filled before OnStart resolves
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Akavache;
using Autofac;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using CyreTo.Bootstrap;
using CyreTo.Constants;
using CyreTo.Contracts.Services.General;
using CyreTo.Services;
using CyreTo.ViewModels;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;

namespace CyreTo
{
    public partial class App : Application
    {
        public App()
        {
            // Arabic is the fallback culture when no language has been saved under the cache key.
            var currentLanguage = "ar";

            if (Application.Current.Properties.ContainsKey(CacheNameConstants.CurrentLanguage))
            {
                currentLanguage = Application.Current.Properties[CacheNameConstants.CurrentLanguage]?.ToString();
            }

            CrossMultilingual.Current.CurrentCultureInfo =
                new System.Globalization.CultureInfo(currentLanguage);

            // Resource strings use the same culture as CrossMultilingual, so text matches the
            // chosen language.
            AppResources.Resources.Culture = CrossMultilingual.Current.CurrentCultureInfo;

            // Resize shrinks the window when the soft keyboard opens, keeping focused inputs
            // visible.
            Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
            
            try
            {
                // A XAML loading failure is only written to the console, and startup continues to
                // InitializeApp.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
           
            InitializeApp();
        }
        private async Task InitializeNavigation()
        {
            var navigationService = AppContainer.Resolve<INavigationService>();

            await navigationService.InitializeAsync();
        }

        void InitializeApp()
        {
            // The Akavache name and the application name are set before any cache use, because
            // later code reads from BlobCache.
            Registrations.Start("CyreTo");
            BlobCache.ApplicationName = "CyreTo";

            // This must finish before InitializeNavigation resolves INavigationService in OnStart.
            AppContainer.RegisterDependencies();
        }

        protected override async void OnStart()
        {
            await InitializeNavigation();

            try
            {
                OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID")
                            .HandleNotificationReceived(HandleNotificationReceived)
                            .HandleNotificationOpened(HandleNotificationOpened)
                            .EndInit();
                // The id arrives through a callback, so NotificationToken stays unset until
                // OneSignal reports it.
                OneSignal.Current.IdsAvailable(new IdsAvailableCallback((id, token) => { Constants.Global.NotificationToken = id; }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void HandleNotificationReceived(OSNotification notification)
        {
            string message = notification.payload.body;

            Console.WriteLine("GameControllerExample:HandleNotificationReceived: " + message);
            Console.WriteLine("displayType: " + notification.displayType);
            // Each received notification becomes an alert built from its title and body.
            Helper.DisplayNotificationAlert(notification.payload.title, message);
        }

        void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            var payload = result.notification.payload;
            var additionalData = payload.additionalData;

            string message = payload.body;
            string buttonText = result.action.actionID;

            Console.WriteLine($"GameControllerExample:HandleNotificationOpened: {message}");

            if (additionalData != null)
            {
                if (additionalData.ContainsKey("discount"))
                {
                    // The cast assumes the "discount" value is a string; the value is only logged.
                    string discount = (string)additionalData["discount"];
                    Console.WriteLine(discount);
                }
            }

            if (buttonText != null)
            {
                Console.WriteLine("Pressed ButtonId: " + buttonText);
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Static screen size shared app-wide; it is not assigned here.
        /// </summary>
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }
    }
}
