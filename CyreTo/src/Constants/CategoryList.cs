namespace CyreTo.Constants
{
    /// <summary>
    /// The store's category ids the app asks for; Search marks a search and is never sent.
    /// </summary>
    public enum CategoryList
    {
        Search = -1,
        WhatsNew = 38,
        MainCategory = 66,
        HomeSliderBanner = 67,
        AppVersion = 68,
        Brands = 69,
        OurChoice = 70,
        Trend = 71,
        Girls = 72,
        Liquids = 73
    }
}
