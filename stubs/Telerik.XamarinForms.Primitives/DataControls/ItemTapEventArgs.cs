// Stand-in for the event arguments of Telerik UI for Xamarin's RadListView item tap.
using System;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public class ItemTapEventArgs : EventArgs
    {
    }
}
