/*
 * Builds each page by reflection from its view model type and gives it a view model from
 * AppContainer, unless the page wired one itself. It then places the page in
 * Application.Current.MainPage. The back-stack helpers act on the navigation of whatever page is
 * MainPage when they run; after the first navigation, that is the NavigationPage set here. Each
 * public method returns the task of the work sent to the UI thread. Awaiting a navigation
 * therefore waits for both the page change and the view model's InitializeAsync.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CyreTo.Bootstrap;
using CyreTo.Contracts.Services.General;
using CyreTo.ViewModels;
using CyreTo.ViewModels.Base;
using Xamarin.Forms;

namespace CyreTo.Services.General
{
    /// <summary>
    /// View-model-first navigation over one NavigationPage. CyreTo.ViewModels.XViewModel shows the
    /// page CyreTo.Views.XView and then gets InitializeAsync(parameter) on that page's own view
    /// model. MainViewModel and HomeViewModel start a fresh root; every other target is pushed.
    /// Work started off the UI thread is carried out on it.
    /// </summary>
    public class NavigationService : INavigationService
    {
        public Task InitializeAsync()
        {
            return NavigateToAsync<MainViewModel>();
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), null);
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), parameter);
        }

        public Task NavigateToAsync(Type viewModelType)
        {
            return NavigateToAsync(viewModelType, null);
        }

        public Task NavigateToAsync(Type viewModelType, object parameter)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var page = CreatePage(viewModelType);

                // A page with AutoWireViewModel already got its view model from ViewModelLocator
                // while it was built. That instance is kept, so InitializeAsync below reaches the
                // view model the page binds to.
                if (page.BindingContext == null)
                {
                    page.BindingContext = AppContainer.Resolve(viewModelType);
                }

                var navigationPage = Application.Current.MainPage as NavigationPage;
                // Before the first navigation MainPage is not a NavigationPage, so the target
                // becomes the root either way. A new root drops the whole previous stack.
                if (navigationPage == null || viewModelType == typeof(MainViewModel) || viewModelType == typeof(HomeViewModel))
                {
                    Application.Current.MainPage = new NavigationPage(page);
                }
                else
                {
                    await navigationPage.PushAsync(page);
                }

                // Runs after the page is set or pushed, so the parameter reaches a view model
                // whose page is already in place.
                await ((ViewModelBase)page.BindingContext).InitializeAsync(parameter);
            });
        }

        public Task ClearBackStack()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                // Removes every page but the top one. The list is copied first because RemovePage
                // changes the stack being read. With A, B, C on the stack, A and B go and C is
                // left alone.
                foreach (var page in navigation.NavigationStack.Take(navigation.NavigationStack.Count - 1).ToList())
                {
                    navigation.RemovePage(page);
                }
            });
        }

        public Task RemoveLastFromBackStackAsync()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                var stack = Application.Current.MainPage.Navigation.NavigationStack;
                if (stack.Count > 1)
                {
                    // Removes the page under the current one, so going back skips it: with A, B,
                    // C, B goes and back from C lands on A. A one-page stack is untouched.
                    Application.Current.MainPage.Navigation.RemovePage(stack[stack.Count - 2]);
                }
            });
        }

        public Task PopToRootAsync()
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.Navigation.PopToRootAsync());
        }

        public Task PopToAsync()
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.Navigation.PopAsync());
        }

        private static Page CreatePage(Type viewModelType)
        {
            // CyreTo.ViewModels.ItemDetailViewModel becomes CyreTo.Views.ItemDetailView, looked up
            // in the view model's own assembly.
            var viewName = viewModelType.FullName.Replace(".ViewModels.", ".Views.").Replace("ViewModel", "View");
            var viewType = viewModelType.GetTypeInfo().Assembly.GetType(viewName);
            if (viewType == null)
            {
                throw new Exception("No page " + viewName + " for " + viewModelType.FullName);
            }

            // The view needs a public parameterless constructor.
            return (Page)Activator.CreateInstance(viewType);
        }
    }
}
