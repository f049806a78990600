namespace CyreTo.Models
{
    /// <summary>
    /// A store category; the same JSON as the category list's ItemChild.
    /// </summary>
    public class Category : MagentoModels.ItemChild
    {
    }
}
