// Stand-in for PanCardView's CardsView, built from plain Xamarin.Forms views: a Grid that shows the
// item at SelectedIndex, made from ItemTemplate with that item as its BindingContext, under the
// views it holds as Children (e.g. an IndicatorsControl).
using System.Collections;
using System.Collections.Specialized;
using PanCardView.Controls;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CardsView), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCard());

        DataTemplate _itemTemplate;
        View _card;

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                ShowCard();
            }
        }

        /// <summary>
        /// Kept but never read, so selection does not wrap from the last card to the first as
        /// PanCardView's cyclical mode does.
        /// </summary>
        public bool IsCyclical { get; set; }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            (child as IndicatorsControl)?.Fill(ItemsSource?.Count ?? 0, SelectedIndex);
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CardsView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= view.OnItemsChanged;
            }
            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += view.OnItemsChanged;
            }
            view.ShowCard();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowCard();
        }

        /// <summary>
        /// Only the selected card exists, rebuilt from the template on each change, and no swipe
        /// gestures are handled, unlike PanCardView's panning between cards.
        /// </summary>
        void ShowCard()
        {
            if (_card != null)
            {
                Children.Remove(_card);
                _card = null;
            }
            var items = ItemsSource;
            var index = SelectedIndex;
            if (_itemTemplate != null && items != null && index >= 0 && index < items.Count)
            {
                _card = (View)_itemTemplate.CreateContent();
                _card.BindingContext = items[index];
                Children.Insert(0, _card);
            }
            foreach (var child in Children)
            {
                (child as IndicatorsControl)?.Fill(items?.Count ?? 0, index);
            }
        }
    }
}
