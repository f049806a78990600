/*
 * Names the keys under which cached data is stored and read, so writer and reader share one string
 * for each entry.
 */
namespace CyreTo.Constants
{
    public class CacheNameConstants
    {
        public const string AllPies = "AllPies";
        public const string PiesOfTheWeek = "PiesOfTheWeek";
        public const string NotificationStatus = "NotificationStatus";
        public const string ShoppingCart = "ShoppingCart";
        public const string AdminToken = "AdminToken";
        public const string UserProfile = "UserProfile";
        public const string GuestQuoteId = "GuestQuoteId";
        public const string AllItems_WhatsNew = "AllItems_WhatsNew";
        public const string AllItems_CommingSoon = "AllItems_CommingSoon";
        /// <summary>
        /// The key text differs from the field name, so entries live under "AllItems_Designer3".
        /// Changing the text leaves data cached under the old key unread.
        /// </summary>
        public const string AllItems_Designer = "AllItems_Designer3";
        public const string AllItems_OurChoice = "AllItems_OurChoice";
        /// <summary>
        /// These keys are static rather than const, so code can reassign them at run time.
        /// GuestQuoteId and GuestQuoteID are distinct keys that differ only in letter case.
        /// </summary>
        public static string AllItems_WishList = "AllItems_WishList";
        public static string AllItems_CartList = "AllItems_CartList";
        public static string AllItems_Boys = "AllItems_Boys";
        public static string AllItems_Girls = "AllItems_Girls";
        public static string AllItems_Babies = "AllItems_Babies";
        public static string GuestQuoteID = "GuestQuoteID";
        public const string CurrentLanguage = "CurrentLanguage";
    }
}
