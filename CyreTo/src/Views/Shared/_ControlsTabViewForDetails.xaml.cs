/*
 * Builds a four-tab view and, when the layout is right-to-left, reverses the tab order so the tabs
 * read from the other side; in both directions it then clears the selection on the tab that was
 * declared first.
 */
using CyreTo.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _ControlsTabViewForDetails : ContentView {
        public _ControlsTabViewForDetails() {
            InitializeComponent();
            try {
                if (Helper.IsRtl)
                {
                    var first = tabMain.Items[0];
                    var second = tabMain.Items[1];
                    var third = tabMain.Items[2];
                    var fourth = tabMain.Items[3];
                    #region Items Swap
                    // Each tab is removed and re-inserted at its mirrored index. For example,
                    // A,B,C,D becomes B,C,D,A, then C,D,B,A, then D,C,B,A, then D,C,B,A.
                    tabMain.Items.Remove(first);
                    tabMain.Items.Insert(3, first);
                    tabMain.Items.Remove(second);
                    tabMain.Items.Insert(2, second);
                    tabMain.Items.Remove(third);
                    tabMain.Items.Insert(1, third);
                    tabMain.Items.Remove(fourth);
                    tabMain.Items.Insert(0, fourth);
                    #endregion
                }
            } catch (Exception ex) { Console.Write(ex.Message);}
            // After the reversal the tab declared first sits at index 3, so both branches deselect
            // that same tab.
            if (Helper.IsRtl)
                tabMain.Items[3].IsSelected = false;
            else
                tabMain.Items[0].IsSelected = false;
        }
    }
}
