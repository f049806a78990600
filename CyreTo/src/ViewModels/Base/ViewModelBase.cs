/*
 * Holds the three services each view model gets through its constructor, plus the bindable state
 * the pages share, with change notice raised through ObservableBase. NavigationService calls
 * InitializeAsync after a page is shown. Derived view models override it to load their data, while
 * the default does nothing. The back command pops the top page through the same navigation
 * service.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using CyreTo.Contracts.Services.General;
using CyreTo.Controls;
using Xamarin.Forms;

namespace CyreTo.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: the shared services, busy and progress flags, the list most
    /// pages show, and the back command of the detail pages' navigation bar.
    /// </summary>
    public abstract class ViewModelBase : ObservableBase
    {
        protected readonly IConnectionService _connectionService;
        protected readonly INavigationService _navigationService;
        protected readonly IDialogService _dialogService;

        private bool _isBusy;
        private bool _displayProgressPopup;
        private ObservableCollection<Models.Item> _listViewItems;
        private string _emptyItemsTitle;

        protected ViewModelBase(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService)
        {
            _connectionService = connectionService;
            _navigationService = navigationService;
            _dialogService = dialogService;
        }

        public bool IsBusy
        {
            get => _isBusy;
            // Raises IsEnabled as well. IsEnabled is computed from IsBusy and has no setter of its
            // own to raise its change.
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// The page's content is usable while the view model is not busy.
        /// </summary>
        public bool IsEnabled => !IsBusy;

        public bool DisplayProgressPopup
        {
            get => _displayProgressPopup;
            set => SetProperty(ref _displayProgressPopup, value);
        }

        public ObservableCollection<Models.Item> ListViewItems
        {
            get => _listViewItems;
            set => SetProperty(ref _listViewItems, value);
        }

        public string EmptyItemsTitle
        {
            get => _emptyItemsTitle;
            set => SetProperty(ref _emptyItemsTitle, value);
        }

        public ICommand NavBarBackCommand => new Command(OnNavBarBackCommand);

        /// <summary>
        /// Commands cannot await, hence async void. The pop goes through NavigationService, so it
        /// runs on the UI thread.
        /// </summary>
        private async void OnNavBarBackCommand()
        {
            await _navigationService.PopToAsync();
        }

        public virtual Task InitializeAsync(object data)
        {
            // Returns an already completed task, so a view model with nothing to load finishes at
            // once.
            return Task.FromResult(false);
        }

        protected Task<bool> IsConnected()
        {
            // Reads the connectivity flag at once and wraps it in a completed task.
            return Task.FromResult(_connectionService.IsConnected);
        }

        protected void HandleException(Exception ex, string source)
        {
            // Writes the source label and the exception's full text to the console. Nothing is
            // rethrown or shown to the user.
            Console.WriteLine(source + ": " + ex);
        }
    }
}
