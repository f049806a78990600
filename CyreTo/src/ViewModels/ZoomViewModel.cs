/*
 * Builds the list of images for a zoom view from the rotator items passed at navigation, pointing
 * each at its large-image address, and closes the view through the navigation service.
 */
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Models;
using CyreTo.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    public class ZoomViewModel : ViewModelBase
    {
        private ObservableCollection<RotatorModel> imageCollection;
        public ICommand CloseZoomCommand => new Command(OnCloseZoomCommand);

        /// <summary>
        /// The setter notifies on each assignment; InitializeAsync assigns an empty collection once
        /// and then fills it item by item.
        /// </summary>
        public ObservableCollection<RotatorModel> ImageCollection { get { return imageCollection; } set { imageCollection = value; OnPropertyChanged(nameof(ImageCollection)); } }

        private async void OnCloseZoomCommand()
        {
            await _navigationService.PopToAsync();
        }

        public ZoomViewModel(
            IConnectionService connectionService,
            ISettingsService settingsService,
            INavigationService navigationService,            
            IDialogService dialogService)
            : base(connectionService, navigationService, dialogService)
        {
        }

        public async override Task InitializeAsync(object _item)
        { 
            // _item must be an ObservableCollection<RotatorModel>: any other type makes the cast
            // throw InvalidCastException, and null makes ToList below throw.
            ObservableCollection<RotatorModel> images = (ObservableCollection<RotatorModel>)_item;

            ImageCollection = new ObservableCollection<RotatorModel>();
            // Each Image has ApiConstants.ImageUrl replaced by ApiConstants.ImageUrlBig, so
            // ImageUrl followed by a.jpg becomes ImageUrlBig followed by a.jpg. The added item is
            // a new RotatorModel holding only that address, and a null Image throws on Replace.
            images.ToList().ForEach(x =>
            {
                x.Image =
                    x.Image.Replace(ApiConstants.ImageUrl,
                        ApiConstants.ImageUrlBig);

                RotatorModel xitem = new RotatorModel()
                {
                    Image = x.Image.Replace(ApiConstants.ImageUrl,
                        ApiConstants.ImageUrlBig),
                };

                    ImageCollection.Add(xitem);

           
            });



        }
    }
}
