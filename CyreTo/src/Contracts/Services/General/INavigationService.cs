/*
 * Navigates by view-model type, given either as a generic argument or as a Type, with an optional
 * parameter object. Besides InitializeAsync, the remaining members clear, trim or pop the back
 * stack.
 */
using CyreTo.ViewModels.Base;
using System;
using System.Threading.Tasks;

namespace CyreTo.Contracts.Services.General
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;
        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;
        Task NavigateToAsync(Type viewModelType);

        Task ClearBackStack();
        Task NavigateToAsync(Type viewModelType, object parameter);
        Task RemoveLastFromBackStackAsync();
        Task PopToRootAsync();
        Task PopToAsync();
    }
}
