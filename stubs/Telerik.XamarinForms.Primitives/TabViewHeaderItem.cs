// Stand-in for Telerik UI for Xamarin's TabViewHeaderItem: a TemplatedView that shows its
// ControlTemplate (Text and IsSelected reachable by TemplateBinding, plain Bindings resolved against
// the header's BindingContext) and mirrors its item's selection both ways.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class TabViewHeaderItem : TemplatedView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewHeaderItem), null);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewHeaderItem), false,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var item = ((TabViewHeaderItem)bindable).Item;
                    if (item != null)
                    {
                        item.IsSelected = (bool)newValue;
                    }
                });

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        internal TabViewItem Item { get; set; }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            SetInheritedBindingContext(child, BindingContext);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren)
            {
                SetInheritedBindingContext(child, BindingContext);
            }
        }
    }
}
