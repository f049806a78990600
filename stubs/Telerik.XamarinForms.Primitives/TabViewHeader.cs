// Stand-in for Telerik UI for Xamarin's TabViewHeader: the strip of a RadTabView that holds one
// TabViewHeaderItem per TabViewItem, in the order of RadTabView.Items.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class TabViewHeader : Grid
    {
        public TabViewHeader()
        {
            ColumnSpacing = 0;
        }

        internal void Fill(IList<TabViewItem> items)
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            foreach (var item in items)
            {
                if (item.Header == null)
                {
                    continue;
                }
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                SetColumn(item.Header, ColumnDefinitions.Count - 1);
                Children.Add(item.Header);
            }
        }
    }
}
