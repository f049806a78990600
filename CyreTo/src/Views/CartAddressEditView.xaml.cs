namespace CyreTo.Views
{
    /// <summary>
    /// The cart page where the customer edits the delivery address: the address form that
    /// RegisterAddressDetailsView builds, wired to CartAddressEditViewModel by its own name.
    /// </summary>
    public class CartAddressEditView : RegisterAddressDetailsView
    {
    }
}
