using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using CyreTo.Domain;
using CyreTo.Network;
using CyreTo.State.Contracts;
using CyreTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Com.OneSignal;

namespace CyreTo
{
    public partial class App : Application
    {
        /// <summary>
        /// Static and null until the IdsAvailable callback sets it; RegisterPlayer does nothing
        /// while it is null.
        /// </summary>
        private static string OneSignalPlayerId { get; set; }

        public App ()
        {
            InitializeComponent();

            // The container must exist before any Con<T> lookup below, including those inside the
            // OneSignal handlers.
            ApplicationContainerFactory.Initialize();

            SetupOneSignal();

            // A missing flag reads as false, so analytics stays off until it has been enabled.
            if (Con<IAppState>().Unwrap<bool>(x => x.AnalyticsCollection, false))
                Con<IThirdPartyAnalyticsClient>().StartClient();

            // Counts one interaction per App construction, and stops counting once the user has
            // rated.
            if (!Con<IAppState>().Unwrap<bool>(x => x.HasRated))
            {
                // A missing counter reads as 0, so the first launch stores 1.
                var counter = Con<IAppState>().Unwrap<int>(x => x.InteractionSuccessCounter, 0);
                Con<IAppState>().InteractionSuccessCounter = counter + 1;
            }
 

            // Runs last, once the container, OneSignal and the stored state are set up.
            StartApp();
        }

        private void SetupOneSignal()
        {

            OneSignal.Current.StartInit(Constants.OneSignalAppId)
                .InFocusDisplaying(global::Com.OneSignal.Abstractions.OSInFocusDisplayOption.Notification)
                .Settings(new Dictionary<string, bool>
                {
                    { global::Com.OneSignal.Abstractions.IOSSettings.kOSSettingsKeyAutoPrompt, true },
                    { global::Com.OneSignal.Abstractions.IOSSettings.kOSSettingsKeyInAppLaunchURL, true }
                })
                .HandleNotificationOpened(notification => {
                    // With no custom data, GetData returns null for every key. A key whose value
                    // is null also yields null.
                    var data = notification.notification.payload.additionalData;
                    string GetData(string key) => data != null && data.TryGetValue(key, out var value) ? value?.ToString() : null;

                    var userUserName = GetData("UserUserName");
                    var openUrl = GetData("OpenUrl");
                    var additionalData = GetData("AdditionalData");
                    // Stays "default" on every path and is passed on unchanged.
                    string type = "default";

                    // A user name takes priority over OpenUrl. If neither key is present, tapping
                    // the notification leaves the current page.
                    if (userUserName != null)
                        openPageFromNoti(userUserName, type, additionalData);
                    else
                        if (openUrl != null)
                        {
                            // Any exception here falls back to MainView, which keeps the URL, type
                            // and additional data in its view model.
                            try
                            {
                                // The URL page opens only for a signed-in user with a completed
                                // profile. Anyone else gets the username step first.
                                if (Con<IAppState>().Unwrap<bool>(x => x.AuthToken) && Con<IAppState>().Unwrap<bool>(x => x.IsProfileCompleted))
                                {
                                    openPageFromUrl(openUrl);
                                    RegisterPlayer();
                                }
                                else
                                    App.Current.MainPage = new ProfileView { BindingContext = ContainerFactory.CreateVm<UsernameVM>() };
                            }
                            catch
                            {
                                var mainVm = ContainerFactory.CreateVm<MainVM>();
                                mainVm.OpenUrl = openUrl;
                                mainVm.Type = type;
                                mainVm.AdditionalData = additionalData;
                                App.Current.MainPage = new MainView { BindingContext = mainVm };
                            }

                        }
                })
                .EndInit();

            OneSignal.Current.IdsAvailable((playerId, pushToken) => OneSignalPlayerId = playerId);

        }

        public async void RegisterPlayer()
        {
            // Needs both a cached player id and a completed profile.
            if (OneSignalPlayerId != null && Con<IAppState>().Unwrap<bool>(x => x.IsProfileCompleted))
            {
                var client = Con<ICommunicationClient>();
                var responce = await GetPlayerInfo();
                IEnumerable<dynamic> result = (IEnumerable<dynamic>)responce;
                foreach (var player in result)
                {
                    var player_id = ((dynamic)player)?.identifier;

                    // A record whose identifier is missing or differs from the cached id triggers
                    // a subscribe call and a name update.
                    if (player_id == null || player_id != OneSignalPlayerId)
                    {
                        await client.HttpPostAsync<dynamic>($"/v1/users/subscribeonesignal/{OneSignalPlayerId}",
                                                            Con<IAppState>().Unwrap<string>(x => x.AuthToken), new { });
                        await client.HttpPutAsync<dynamic>($"/v1/users/Name/{Con<IAppState>().Unwrap<string>(x => x.UserUserName)}", new { });
                    }

                }
            }
        }


        /// <summary>
        /// Fetches up to 1000 records in one page from the analytics endpoint. Failures are
        /// reported and then rethrown to the caller.
        /// </summary>
        public async Task<object> GetPlayerInfo()
        {
            try
            {
                var client = Con<ICommunicationClient>();
            

                var result = await client.HttpGetAsync<dynamic>($"/v1/users/{Con<IAppState>().Unwrap<string>(x => x.UserUserName)}/InSightData?" +
                                                                    $"page=1&" +
                                                                    $"pageSize=1000&" +
                                                                    $"date=2001-12-31T23:59:59",
                                                                    Con<IAppState>().Unwrap<string>(x => x.AuthToken),
                                                                    customUrl: Constants.AnalyticsServiceEndpoint);
                return result.data;
            }
            catch (Exception e)
            {
                AppCenterErrorReport(e, $"{GetType().Name}: {MethodBase.GetCurrentMethod().Name} - Empty content");



                throw;
            }
        }

        private void openPageFromNoti(string userUserName, string type, string additionalData)
        {
            
            if (userUserName != null)
                App.Current.MainPage = new UserPublicProfile { BindingContext = ContainerFactory.CreateUser(userUserName, "WhatService", type, additionalData) };
            else
                App.Current.MainPage = new NotificationsView { BindingContext = ContainerFactory.CreateVm<NotificationsVM>() };
        }

        private void openPageFromUrl(string openUrl)
        {
            if (Con<IAppState>().Unwrap<bool>(x => x.IsProfileCompleted))
            {
                var _apiService = Con<IService>();
                var _msgService = Con<IMessageService>();

                // OpenUrl holds comma-separated fields. The part before the first comma goes into
                // data=[...], and the second field becomes the path segment. Example: "abc,42"
                // gives .../Users/42?data=[abc].
                if (openUrl.Split(',').Length > 1)
                {
                    var dataString = $"data=[{openUrl.Substring(0, openUrl.IndexOf(','))}]";
                    var userIdString = $"userId={Con<IAppState>().Unwrap<string>(x => x.UserId)}";

                    var request = $"{Constants.ApiServiceEndpoint}/v1/users/Users/{openUrl.Split(',')[1]}?{dataString}&{userIdString}&orderBy=last_search_time&orderDirection=desc";

                    var serviceResult = _apiService.Service(request, Con<IAppState>().Unwrap<string>(x => x.AuthToken));

                    // A non-empty "E" completion entry means the call failed, so an error is shown
                    // and the page does not change.
                    if (!string.IsNullOrEmpty(serviceResult.Completion["E"]))
                    {
                        _msgService.ShowError_ApiBrokenOrTimedOut();
                        return;
                    }

                    if (serviceResult != null && serviceResult.Data != null && serviceResult.Data.data != null && serviceResult.Data.data.Count > 0)
                    {
                        // Only the first record decides which page opens.
                        var passingData = serviceResult.Data.data[0];

                    // Image searches open the picture results, and the four location types open
                    // the map. Any other type falls back to the loading page.
                    switch (passingData.type)
                    {
                        case "ImageSearch":
                            App.Current.MainPage = new PicturesResult { BindingContext = ContainerFactory.GetImageSearchResults(passingData) };
                            break;
                        case "StreetSearch":
                        case "NearMe":
                        case "Location":
                        case "GeoLocationSearch":
                            App.Current.MainPage = new MapResult { BindingContext = ContainerFactory.GetMapSearchResults(passingData) };
                            break;
                        default:
                            openNormal();
                            break;

                    }
                }
                    else
                    {
                        openNormal();
                    }

                }else{
                    openNormal();
                }
            }
            else
            {
                openNormal();
            }
        }

        /// <summary>
        /// The loading page is the fallback whenever no specific result page can be opened.
        /// </summary>
        private void openNormal()
        {
            App.Current.MainPage = new LoadingView { BindingContext = ContainerFactory.CreateVm<LoadingVM>() };
        }

        /// <summary>
        /// UserId is read from state when the report is sent. A null message is still sent under
        /// "Error".
        /// </summary>
        public void AppCenterErrorReport(Exception ex, string message = null)
        {
            this.Con<IThirdPartyAnalyticsClient>()
                .Error(ex, new Dictionary<string, string>
                {
                    { "UserId", this.Con<IAppState>().UserId },
                    { "Error", message }
                });
        }
    }
}
