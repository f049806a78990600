// Stand-in for Magento 2's order REST calls: order search and detail, status-history comments
// (which set the status), order e-mails, shipments with tracking numbers, and the shop's reorder
// module (copies an order's items into the customer's cart and answers a bare true).
using System.Text.Json.Nodes;

namespace ShopServer;

public static class OrderApi
{
    public static void Register()
    {
        Router.Add("GET", "V1/orders", Auth.Admin, r => Criteria.Search(r, r.Store.Orders, (o, field) => field switch
        {
            "entity_id" or "id" => J.One(o.Id),
            "increment_id" => J.One(o.IncrementId),
            "customer_id" => o.CustomerId == null ? Array.Empty<string>() : J.One(o.CustomerId),
            "customer_email" => J.One(o.Email),
            "status" => J.One(o.Status),
            "state" => J.One(o.State),
            "created_at" => J.One(o.Created),
            "updated_at" => J.One(o.Updated),
            "grand_total" or "base_grand_total" => J.One(o.GrandTotal),
            "store_id" => J.One(o.Ar ? 2 : 1),
            _ => Array.Empty<string>()
        }, o => Order(r.Store, o)));
        Router.Add("GET", "V1/orders/{id}", Auth.Admin, r => Res.Json(Order(r.Store, Find(r))));
        Router.Add("POST", "V1/orders/{id}/comments", Auth.Admin, AddComment);
        // Magento sends the order e-mail here; this stub sends nothing and only checks that the
        // order exists before answering true.
        Router.Add("POST", "V1/orders/{id}/emails", Auth.Admin, r => { Find(r); return Res.Raw("true"); });
        Router.Add("GET", "V1/shipments", Auth.Admin, r => Criteria.Search(r, r.Store.Shipments, (s, field) => field switch
        {
            "entity_id" or "id" => J.One(s.Id),
            "order_id" => J.One(s.OrderId),
            "created_at" => J.One(s.Created),
            _ => Array.Empty<string>()
        }, s => Shipment(r.Store, s)));
        Router.Add("POST", "V1/reorder/{id}", Auth.Customer, Reorder);
    }

    private static Order Find(Req r) =>
        r.Store.Orders.FirstOrDefault(o => o.Id.ToString() == r["id"])
        ?? throw ApiError.NotFound("The entity that was requested doesn't exist. Verify the entity and try again.");

    private static Res AddComment(Req r)
    {
        var order = Find(r);
        var history = r.Body?["statusHistory"] ?? throw ApiError.Bad("\"%fieldName\" is required. Enter and try again.", "statusHistory");
        string status = J.Str(history["status"]);
        if (!string.IsNullOrEmpty(status))
        {
            order.Status = status;
        }
        order.Updated = Store.Now;
        order.History.Add(new StatusEntry
        {
            Id = r.Store.NextId(),
            Comment = J.Str(history["comment"]),
            Status = order.Status,
            Created = Store.Now,
            Notified = J.Int(history["isCustomerNotified"]),
            Visible = J.Int(history["isVisibleOnFront"])
        });
        return Res.Raw("true");
    }

    private static Res Reorder(Req r)
    {
        var order = Find(r);
        if (order.CustomerId != r.Customer.Id)
        {
            throw ApiError.NotFound("The entity that was requested doesn't exist. Verify the entity and try again.");
        }
        var cart = r.Store.CustomerCart(r.Customer);
        int added = 0;
        foreach (var line in order.Lines)
        {
            try
            {
                CartApi.Add(r.Store, cart, line.Sku, line.Qty, line.Bundle);
                added++;
            }
            catch (ApiError)
            {
                // an item out of stock or gone is left out, as the shop's reorder does
            }
        }
        if (added == 0)
        {
            throw ApiError.Bad("None of the ordered products is available now.");
        }
        return Res.Raw("true");
    }

    private static JsonObject OrderAddress(Store store, Address a, Order o, string type)
    {
        var node = CartApi.QuoteAddress(store, a, type);
        node.Remove("id");
        node["entity_id"] = a.Id;
        node["parent_id"] = o.Id;
        node["email"] = o.Email;
        return node;
    }

    /// <summary>
    /// Tax and discount are always 0 here, and every price field repeats the one stored price,
    /// where Magento reports them separately.
    /// </summary>
    private static JsonObject Line(Order o, OrderLine l) => new JsonObject
    {
        ["item_id"] = l.ItemId,
        ["order_id"] = o.Id,
        ["sku"] = l.Sku,
        ["name"] = l.Name,
        ["product_id"] = l.ProductId,
        ["product_type"] = l.Type,
        ["qty_ordered"] = l.Qty,
        ["price"] = l.Price,
        ["base_price"] = l.Price,
        ["original_price"] = l.Price,
        ["price_incl_tax"] = l.Price,
        ["row_total"] = Math.Round(l.Price * l.Qty, 2),
        ["base_row_total"] = Math.Round(l.Price * l.Qty, 2),
        ["row_total_incl_tax"] = Math.Round(l.Price * l.Qty, 2),
        ["discount_amount"] = 0,
        ["tax_amount"] = 0,
        ["is_virtual"] = l.Type == "virtual" ? 1 : 0,
        ["store_id"] = o.Ar ? 2 : 1,
        ["created_at"] = o.Created,
        ["updated_at"] = o.Updated
    };

    public static JsonObject Order(Store store, Order o)
    {
        int qty = o.Lines.Sum(l => l.Qty);
        // customer_group_id is fixed at 1 for any customer here, not the customer's own group as
        // in Magento.
        var node = new JsonObject
        {
            ["base_currency_code"] = store.Currency,
            ["base_discount_amount"] = o.Discount,
            ["base_grand_total"] = o.GrandTotal,
            ["base_shipping_amount"] = o.ShippingAmount,
            ["base_subtotal"] = o.Subtotal,
            ["base_tax_amount"] = 0,
            ["base_total_due"] = o.GrandTotal,
            ["created_at"] = o.Created,
            ["customer_email"] = o.Email,
            ["customer_firstname"] = o.Firstname,
            ["customer_lastname"] = o.Lastname,
            ["customer_group_id"] = o.CustomerId == null ? 0 : 1,
            ["customer_is_guest"] = o.CustomerId == null ? 1 : 0,
            ["discount_amount"] = o.Discount,
            ["entity_id"] = o.Id,
            ["global_currency_code"] = store.Currency,
            ["grand_total"] = o.GrandTotal,
            ["increment_id"] = o.IncrementId,
            ["order_currency_code"] = store.Currency,
            ["shipping_amount"] = o.ShippingAmount,
            ["shipping_description"] = o.ShippingTitle,
            ["shipping_incl_tax"] = o.ShippingAmount,
            ["state"] = o.State,
            ["status"] = o.Status,
            ["store_currency_code"] = store.Currency,
            ["store_id"] = o.Ar ? 2 : 1,
            ["subtotal"] = o.Subtotal,
            ["subtotal_incl_tax"] = o.Subtotal,
            ["tax_amount"] = 0,
            ["total_due"] = o.GrandTotal,
            ["total_item_count"] = o.Lines.Count,
            ["total_qty_ordered"] = qty,
            ["updated_at"] = o.Updated,
            ["items"] = J.Arr(o.Lines, l => Line(o, l)),
            ["billing_address"] = OrderAddress(store, o.Billing, o, "billing"),
            ["payment"] = new JsonObject
            {
                ["account_status"] = null,
                ["additional_information"] = new JsonArray(store.PaymentMethods.FirstOrDefault(m => m.Code == o.Payment)?.Title ?? o.Payment),
                ["amount_ordered"] = o.GrandTotal,
                ["base_amount_ordered"] = o.GrandTotal,
                ["base_shipping_amount"] = o.ShippingAmount,
                ["entity_id"] = o.Id,
                ["method"] = o.Payment,
                ["parent_id"] = o.Id,
                ["shipping_amount"] = o.ShippingAmount
            },
            ["status_histories"] = J.Arr(Enumerable.Reverse(o.History), h => new JsonObject
            {
                ["comment"] = h.Comment,
                ["created_at"] = h.Created,
                ["entity_id"] = h.Id,
                ["entity_name"] = "order",
                ["is_customer_notified"] = h.Notified,
                ["is_visible_on_front"] = h.Visible,
                ["parent_id"] = o.Id,
                ["status"] = h.Status
            })
        };
        if (o.CustomerId != null) node["customer_id"] = o.CustomerId;
        if (o.Coupon != null) node["coupon_code"] = o.Coupon;
        var assignment = new JsonObject { ["items"] = J.Arr(o.Lines, l => Line(o, l)) };
        if (o.Shipping != null)
        {
            assignment["shipping"] = new JsonObject
            {
                ["address"] = OrderAddress(store, o.Shipping, o, "shipping"),
                ["method"] = o.ShippingMethod,
                ["total"] = new JsonObject
                {
                    ["base_shipping_amount"] = o.ShippingAmount,
                    ["base_shipping_incl_tax"] = o.ShippingAmount,
                    ["base_shipping_tax_amount"] = 0,
                    ["shipping_amount"] = o.ShippingAmount,
                    ["shipping_incl_tax"] = o.ShippingAmount,
                    ["shipping_tax_amount"] = 0
                }
            };
        }
        node["extension_attributes"] = new JsonObject { ["shipping_assignments"] = new JsonArray(assignment) };
        return node;
    }

    /// <summary>
    /// Comments and packages are always empty here, and item entity ids are just the order item id
    /// plus one instead of ids of their own.
    /// </summary>
    private static JsonObject Shipment(Store store, Shipment s)
    {
        var order = store.OrderById(s.OrderId);
        return new JsonObject
        {
            ["entity_id"] = s.Id,
            ["order_id"] = s.OrderId,
            ["increment_id"] = s.Id.ToString("000000000"),
            ["created_at"] = s.Created,
            ["updated_at"] = s.Created,
            ["store_id"] = order?.Ar == true ? 2 : 1,
            ["total_qty"] = order?.Lines.Sum(l => l.Qty) ?? 0,
            ["items"] = J.Arr(order?.Lines ?? new List<OrderLine>(), l => new JsonObject
            {
                ["entity_id"] = l.ItemId + 1,
                ["order_item_id"] = l.ItemId,
                ["parent_id"] = s.Id,
                ["sku"] = l.Sku,
                ["name"] = l.Name,
                ["product_id"] = l.ProductId,
                ["qty"] = l.Qty,
                ["price"] = l.Price
            }),
            ["tracks"] = J.Arr(s.Tracks, t => new JsonObject
            {
                ["entity_id"] = t.Id,
                ["parent_id"] = s.Id,
                ["order_id"] = s.OrderId,
                ["track_number"] = t.Number,
                ["title"] = t.Title,
                ["carrier_code"] = t.Carrier,
                ["created_at"] = s.Created,
                ["updated_at"] = s.Created
            }),
            ["comments"] = new JsonArray(),
            ["packages"] = new JsonArray()
        };
    }
}
