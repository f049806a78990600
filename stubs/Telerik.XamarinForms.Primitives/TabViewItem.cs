// Stand-in for Telerik UI for Xamarin's TabViewItem: a ContentView child of its RadTabView that is
// visible only while selected; its Header is shown in the tab view's header strip.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false,
                propertyChanged: OnIsSelectedChanged);

        TabViewHeaderItem _header;

        public TabViewItem()
        {
            IsVisible = false;
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>Shares the item's BindingContext; tapping it selects the item.</summary>
        public TabViewHeaderItem Header
        {
            get => _header;
            set
            {
                _header = value;
                _header.Item = this;
                _header.IsSelected = IsSelected;
                _header.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
                _header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsSelected = true) });
                (Parent as RadTabView)?.OnItemHeaderChanged();
            }
        }

        static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (TabViewItem)bindable;
            item.IsVisible = item.IsSelected;
            if (item._header != null)
            {
                item._header.IsSelected = item.IsSelected;
            }
            (item.Parent as RadTabView)?.OnItemIsSelectedChanged(item);
        }
    }
}
