namespace CyreTo.Views.Shared
{
    /// <summary>
    /// The home tab's category tiles: the tiles of CategopryListView, bound to TabHomeSection's
    /// ListViewItems and MainBoxCommand.
    /// </summary>
    public class HomeCategopryListView : CategopryListView
    {
    }
}
