/*
 * Shapes the home tab with a name, two icon strings, a selection flag, a HomeViewModel reference,
 * and an asynchronous banner load.
 */
using CyreTo.ViewModels;
using System.Threading.Tasks;

namespace CyreTo.Contracts.Services.Data
{
    public interface ITabHomeSection
    {
        string Name { get; set; }
        string NormalIcon { get; set; }
        string SelectedIcon { get; set; }

        HomeViewModel homeViewModel { get; set; }
        bool IsSelected { get; set; }
        Task LoadDataHomeBanner();
    }
}
