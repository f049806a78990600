/*
 * App-side search criteria with untyped filter groups, page size and current page.
 */
using System.Collections.Generic;

namespace CyreTo.Models
{
    public class SearchCriteria
    {
        public List<object> filter_groups { get; set; }

        public int page_size { get; set; }

        public int current_page { get; set; }
    }
}
