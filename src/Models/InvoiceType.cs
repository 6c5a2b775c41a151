/*
 * Invoice kinds with implicit values 0, 1 and 2.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum InvoiceType
    {
        ProductsInvoice, MerchandisesInvoice, ServicesInvoice
    }
}
