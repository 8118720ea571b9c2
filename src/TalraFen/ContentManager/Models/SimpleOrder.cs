/*
 * Holds one order: payment method and payment details, total price, delivery address and the
 * selected phones. All values are set by callers; nothing here computes TotalPrice from Products.
 */
using System.Collections.Generic;
using TalraFen.ContentManager.Helper;

namespace TalraFen.ContentManager.Models
{
    public class SimpleOrder
    {
        public SimpleOrder()
        {
        }

        public PaymentMethod PaymentMethod { get; set; }
        public double TotalPrice { get; set; }
        public string PaypalIntent { get; set; }
        public string TransactionId { get; set; }
        public string PaymentId { get; set; }
        public string CreateTime { get; set; }
        public string PaymentState { get; set; }
        public string DeliveryAddress { get; set; }
        public List<PhoneSelection> Products { get; set; }
    }
}
