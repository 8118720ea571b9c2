/*
 * Payment methods, each carrying its wire string in a Description attribute; CreditCard maps to
 * "paypal-card".
 */
using System.ComponentModel;

namespace TalraFen.ContentManager.Helper
{
    public enum PaymentMethod
    {
        [Description("paypal")]
        Paypal,
        [Description("ramburs")]
        Ramburs,
        [Description("paypal-card")]
        CreditCard
    }
}
