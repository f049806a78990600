/*
 * Setting the attached flag runs the change handler, which derives the view model's name from the
 * page's type and resolves that type from AppContainer. Nothing is set when no such type exists or
 * the flag is false, so the page's BindingContext then stays as it was.
 */
using System;
using System.Reflection;
using CyreTo.Bootstrap;
using Xamarin.Forms;

namespace CyreTo.Utility
{
    /// <summary>
    /// AutoWireViewModel="true" on a page sets its BindingContext, while InitializeComponent runs,
    /// to the view model that AppContainer resolves for it: CyreTo.Views.XView gets
    /// CyreTo.ViewModels.XViewModel.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var viewType = bindable.GetType();
            // CyreTo.Views.LoginView with "Model" appended gives CyreTo.ViewModels.LoginViewModel.
            var viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.") + "Model";
            // Qualified with the page's assembly; Type.GetType returns null when no type has that
            // name.
            var viewModelType = Type.GetType(viewModelName + ", " + viewType.GetTypeInfo().Assembly.FullName);
            if (viewModelType != null && (bool)newValue)
            {
                bindable.BindingContext = AppContainer.Resolve(viewModelType);
            }
        }
    }
}
