namespace CyreTo.Constants
{
    /// <summary>
    /// The home page's tabs in left-to-right order.
    /// </summary>
    public enum MainTab
    {
        Home,
        Promotion,
        Cart,
        Profile
    }
}
