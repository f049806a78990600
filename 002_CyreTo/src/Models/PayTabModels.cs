namespace CyreTo.Models
{
    /// <summary>
    /// Form posted to the payment gateway's create_pay_page.
    /// </summary>
    public class PayTabPageData
    {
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
