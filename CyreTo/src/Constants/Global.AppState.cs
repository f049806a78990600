/*
 * Holds app-wide state in static members of the partial Global class: the admin token, user
 * profile, guest quote id, a shared HttpClient, and flags for cart, payment, search and
 * tab-details state.
 */
using CyreTo.Models;
using System.Collections.Generic;
using CyreTo.ViewModels;
using CyreTo.Contracts.Services.Data;
using System.Net.Http;
using Telerik.XamarinForms.Primitives;

namespace CyreTo.Constants
{
    //Golbal:: public global static properties
    public static partial class Global
    {
        public static List<ParentChildCategory> ParentChildCategoryList { get; set; }
        public static ITabHomeSection TabHomeSection { get; set; }
        public static bool IsCartUpdated { get; set; }
        public static Item SolutionItem { get; set; }
        public static Address GuestAddress { get; set; }
        public static bool GoToCartFromItemDetails = false;


        /// <summary>
        /// The token and guest quote id start as empty strings and UserProfile starts as null.
        /// httpClient stays null until something assigns it, so callers check or create it first.
        /// </summary>
        public static string AdminToken = "";
        public static UserProfile UserProfile = null;
        public static string CartCountFirstLoad = "0";
        public static string GuestQuoteID = "";
        public static bool FromBack { get; set; }
        public static string TempUserPaymentEmail { get; set; }
        public static int TempUserAddressId { get; set; }

        public static HttpClient httpClient = null;
        public static bool IsAskedForUpdate { get; set; }
        /// <summary>
        /// The internal setter means only code in this assembly can assign the token, while any
        /// code can read it.
        /// </summary>
        public static string NotificationToken { get; internal set; }

        public static bool IsTabDetailsPage { get; set; }
        public static string TabDetailsPage { get; set; }
        public static bool IsPaymentFinished { get; set; }


        public static int SearchCategoryId { get; set; }

        public static string SearchCategoryName { get; set; }
    }
}
