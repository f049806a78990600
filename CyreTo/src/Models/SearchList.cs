/*
 * Collects the filters of a product search: Item lists for brand, category, type, age, color and
 * gender, a price range, the category list, the current page and the search text. PriceFrom and
 * PriceTo are strings, so they need parsing before numeric use.
 */
using System;
using System.Collections.Generic;
using CyreTo.Constants;

namespace CyreTo.Models
{
    public class SearchList
    {
        public List<Item> Brand { get; set; }
        public List<Item> Category { get; set; }
        public List<Item> Type { get; set; }
        public List<Item> Age { get; set; }
        public List<Item> Color { get; set; }

        public string PriceFrom { get; set; }

        public string PriceTo { get; set; }

        public List<Item> Gender { get; set; }

        public CategoryList CategoryList { get; set; }

        public int CurrentPage { get; set; }

        public string SearchText { get; set; }

    }
}
