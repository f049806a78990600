/*
 * Loads the tab view's compiled XAML, writes any load error's message to the console, and rethrows
 * it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabHomeView : ContentView
	{
		public TabHomeView()
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception e)
			{
				Console.Write(e.Message);
				// A bare throw keeps the original stack trace, so construction still fails.
				throw;
			}
		}
	}
}
