// Stand-in for PanCardView's CarouselView: the CardsView the app places (see CardsView).
namespace PanCardView
{
    public class CarouselView : CardsView
    {
    }
}
