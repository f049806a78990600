/*
 * Code-behind for a Xamarin.Forms view whose constructor loads its XAML layout without letting
 * load errors escape.
 */
using System;
using CyreTo.Services;
using Xamarin.Forms;

namespace CyreTo.Views.Shared
{
    public partial class TabCartView : ContentView
    {
        public TabCartView()
        {   
            try
            {
                InitializeComponent();
            } catch(Exception e)
            {
                // The error is only printed, so construction still succeeds even if the layout did
                // not fully load.
                Console.WriteLine(e);
            }
        }
    }
}
