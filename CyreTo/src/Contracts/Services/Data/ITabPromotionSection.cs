/*
 * Mirrors the cart tab's name, icons, HomeViewModel and observable Item collection. Unlike the
 * cart tab, its LoadData takes a SearchList argument.
 */
using CyreTo.Models;
using CyreTo.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CyreTo.Contracts.Services.Data
{
    public interface ITabPromotionSection
    {
        string Name { get; set; }
        string NormalIcon { get; set; }
        string SelectedIcon { get; set; }

        HomeViewModel homeViewModel { get; set; }
        ObservableCollection<Item> ListViewItems { get; set; }
        Task LoadData(SearchList searchList);
    }
}
