using System.Collections.Generic;

namespace CyreTo.Models
{
    /// <summary>
    /// A country as the calling-code service returns it; callingCodes such as "966".
    /// </summary>
    public class CountryCodeResult
    {
        public List<string> callingCodes { get; set; }
    }
}
