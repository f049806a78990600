namespace CyreTo.Models
{
    /// <summary>
    /// A category kept in Global.ParentChildCategoryList: banners, app-version rows, brands and
    /// the browsable tree, told apart by ParentId.
    /// </summary>
    public class ParentChildCategory
    {
        public int Id { get; set; }
        public string Image { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public int Position { get; set; }
        public bool HasChild { get; set; }
    }
}
