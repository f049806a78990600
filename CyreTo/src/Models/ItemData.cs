using System.Collections.Generic;

namespace CyreTo.Models
{
    /// <summary>
    /// A picker entry: a country (with its regions) or a region.
    /// </summary>
    public class ItemData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<AvailableRegion> AvailableRegions { get; set; }
    }

    /// <summary>
    /// A country as GET directory/countries returns it.
    /// </summary>
    public class Country
    {
        public string id { get; set; }
        public string full_name_locale { get; set; }
        public List<AvailableRegion> available_regions { get; set; }
    }

    public class AvailableRegion
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
