// Stand-in for PanCardView's IndicatorsControl: a row of one tappable Label per item of the
// CardsView holding it ("●" for the selected item, "○" for the others); a tap selects that item.
using Xamarin.Forms;

namespace PanCardView.Controls
{
    public class IndicatorsControl : StackLayout
    {
        public IndicatorsControl()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.End;
        }

        internal void Fill(int count, int selectedIndex)
        {
            Children.Clear();
            for (var i = 0; i < count; i++)
            {
                var index = i;
                var indicator = new Label { Text = i == selectedIndex ? "●" : "○" };
                indicator.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => ((CardsView)Parent).SelectedIndex = index)
                });
                Children.Add(indicator);
            }
        }
    }
}
