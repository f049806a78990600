/*
 * Loads the bar's compiled XAML on construction, logging any load error's message to the console.
 */
using System;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationBar 
    {
        public CustomNavigationBar()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                // A bare throw rethrows the original exception with its stack trace, so
                // construction still fails.
                throw;
            }
        }


    }
}
