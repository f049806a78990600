namespace CyreTo.Models
{
    /// <summary>
    /// Form posted to the payment gateway's create_pay_page.
    /// </summary>
    public class PayTabPageData
    {
        public string merchant_email { get; set; }
        public string secret_key { get; set; }
        public string site_url { get; set; }
        public string return_url { get; set; }
        public string title { get; set; }
        public string cc_first_name { get; set; }
        public string cc_last_name { get; set; }
        public string phone_number { get; set; }
        public string email { get; set; }
        public string products_per_title { get; set; }
        public double unit_price { get; set; }
        public int quantity { get; set; }
        public double other_charges { get; set; }
        public double discount { get; set; }
        public double amount { get; set; }
        public string currency { get; set; }
        public string reference_no { get; set; }
        public string billing_address { get; set; }
        public string city { get; set; }
        public string postal_code { get; set; }
        public string country { get; set; }
        public string msg_lang { get; set; }
    }

    /// <summary>
    /// The gateway's answer (result, payment_url, p_id) with the merchant details and the store
    /// order id that the verify and order-status calls need.
    /// </summary>
    public class PayTabPageResult
    {
        public string result { get; set; }
        public string payment_url { get; set; }
        public int p_id { get; set; }
        public string merchant_email { get; set; }
        public string secret_key { get; set; }
        public string order_id { get; set; }
    }

    /// <summary>
    /// Form posted to the gateway's verify_payment.
    /// </summary>
    public class VerifyPaymentData
    {
        public string merchant_email { get; set; }
        public string secret_key { get; set; }
        public string payment_reference { get; set; }
    }

    public class VerifyPaymentResult
    {
        public string result { get; set; }
    }

    /// <summary>
    /// Body of POST orders/{id}/comments; the member names are the store's.
    /// </summary>
    public class OrderChangeStatusData
    {
        public StatusHistory2 statusHistory { get; set; }
    }

    public class StatusHistory2
    {
        public string comment { get; set; }
        public string createdAt { get; set; }
        public int entityId { get; set; }
        public string entityName { get; set; }
        public int isCustomerNotified { get; set; }
        public int isVisibleOnFront { get; set; }
        public int parentId { get; set; }
        public string status { get; set; }
    }

    public class OrderChangeStatusResult
    {
    }

    /// <summary>
    /// A payment method of the cart (code, title), as MagentoModels.PaymentMethod.
    /// </summary>
    public class PaymentMethodResult : MagentoModels.PaymentMethod
    {
    }

    public class PaymentDetails
    {
    }
}
