namespace CyreTo.Models
{
    /// <summary>
    /// The signed-in customer: bearer token, cart (quote) id and customer id.
    /// </summary>
    public class UserProfile
    {
        public string UserToken { get; set; }
        public string QuoteID { get; set; }
        public int UserId { get; set; }
    }
}
