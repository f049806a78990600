/*
 * Shapes a cart tab with a name, normal and selected icon strings, a HomeViewModel reference, and
 * an observable Item collection. LoadData and UpdateCartTitle are its refresh calls.
 */
using CyreTo.Models;
using CyreTo.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CyreTo.Contracts.Services.Data
{
    public interface ITabCartSection
    {
        string Name { get; set; }
        string NormalIcon { get; set; }
        string SelectedIcon { get; set; }
        HomeViewModel homeViewModel { get; set; }

        ObservableCollection<Item> ListViewItems { get; set; }
        Task LoadData();
        void UpdateCartTitle();
    }

}
