/*
 * Wraps a list of Category under the categories key.
 */
using System.Collections.Generic;

namespace CyreTo.Models
{
    public class RootObjectCategoryList
    {
        public List<Category> categories { get; set; }
    }
}
