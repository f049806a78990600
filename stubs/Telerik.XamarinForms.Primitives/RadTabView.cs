// Stand-in for Telerik UI for Xamarin's RadTabView, built from plain Xamarin.Forms views: a Grid
// whose children are the TabViewItems (only the selected one visible) and the header strip.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum TabViewHeaderPosition
    {
        Top,
        Bottom
    }

    [ContentProperty(nameof(Items))]
    public class RadTabView : Grid
    {
        readonly ObservableCollection<TabViewItem> _items = new ObservableCollection<TabViewItem>();
        TabViewHeader _header;
        TabViewHeaderPosition _headerPosition;
        TabViewItem _selectedItem;

        public RadTabView()
        {
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            _items.CollectionChanged += OnItemsChanged;
            Header = new TabViewHeader();
        }

        public IList<TabViewItem> Items => _items;

        public TabViewHeader Header
        {
            get => _header;
            set
            {
                if (_header != null)
                {
                    Children.Remove(_header);
                }
                _header = value;
                Children.Add(_header);
                PlaceHeader();
                _header.Fill(_items);
            }
        }

        public TabViewHeaderPosition HeaderPosition
        {
            get => _headerPosition;
            set
            {
                _headerPosition = value;
                PlaceHeader();
            }
        }

        /// <summary>Setting it selects that item and clears IsSelected on the others.</summary>
        public TabViewItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (value == null)
                {
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsSelected = false;
                    }
                }
                else
                {
                    value.IsSelected = true;
                }
            }
        }

        internal void OnItemIsSelectedChanged(TabViewItem item)
        {
            if (item.IsSelected)
            {
                var previous = _selectedItem;
                _selectedItem = item;
                if (previous != null && previous != item)
                {
                    previous.IsSelected = false;
                }
            }
            else if (_selectedItem == item)
            {
                _selectedItem = null;
            }
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TabViewItem item in e.OldItems)
                {
                    Children.Remove(item);
                }
            }
            if (e.NewItems != null)
            {
                var index = e.NewStartingIndex;
                foreach (TabViewItem item in e.NewItems)
                {
                    SetRow(item, _headerPosition == TabViewHeaderPosition.Top ? 1 : 0);
                    Children.Insert(index++, item);
                    // An item selected before it was added (its IsSelected change could not reach
                    // the tab view) takes the selection now; as on the device, the first item of an
                    // empty tab view starts selected (now a child, the item reports that itself).
                    if (item.IsSelected)
                    {
                        OnItemIsSelectedChanged(item);
                    }
                    else if (_selectedItem == null && _items.Count == 1)
                    {
                        item.IsSelected = true;
                    }
                }
            }
            _header.Fill(_items);
        }

        internal void OnItemHeaderChanged()
        {
            _header.Fill(_items);
        }

        void PlaceHeader()
        {
            var top = _headerPosition == TabViewHeaderPosition.Top;
            RowDefinitions[0].Height = top ? GridLength.Auto : GridLength.Star;
            RowDefinitions[1].Height = top ? GridLength.Star : GridLength.Auto;
            foreach (var item in _items)
            {
                SetRow(item, top ? 1 : 0);
            }
            if (_header != null)
            {
                SetRow(_header, top ? 0 : 1);
            }
        }
    }
}
