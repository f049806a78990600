using System.Collections.Generic;

namespace CyreTo.Models
{
    /// <summary>
    /// A customer address under the store's field names, plus what the app keeps beside them for
    /// checkout and display (countryId, fullname, address, email, region_code, method_code,
    /// carrier_code).
    /// </summary>
    public class Address
    {
        public int id { get; set; }
        public string prefix { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string telephone { get; set; }
        public List<string> street { get; set; }
        public string city { get; set; }
        public int region_id { get; set; }
        public string region_code { get; set; }
        public Region region { get; set; }
        public string postcode { get; set; }
        public string country_id { get; set; }
        public string countryId { get; set; }
        public bool default_shipping { get; set; }
        public bool default_billing { get; set; }
        public string fullname { get; set; }
        public string address { get; set; }
        public string email { get; set; }
        public string method_code { get; set; }
        public string carrier_code { get; set; }
    }

    public class Region
    {
        public string region { get; set; }
    }
}
