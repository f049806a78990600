using System.Collections.Generic;

namespace CyreTo.Models
{
    /// <summary>
    /// One page of GET products: the items, the page asked for and the count of all matches.
    /// </summary>
    public class RootObjectItemList
    {
        public List<Item> items { get; set; }
        public SearchCriteria search_criteria { get; set; }
        public int total_count { get; set; }
    }
}
