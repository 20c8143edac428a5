/*
 * Describes one invoice as a database row. It copies the customer's contact details and the
 * vehicle's make, model, registration, VIN, engine number and mileage onto the invoice, beside the
 * invoice and work numbers, dates, payment method and paid flag. CustomerID and VehicleID hold
 * plain integer IDs.
 */
using System;
using System.ComponentModel;
using DatabaseInterface;

namespace QuaraRex.Model
{
    public class CustomerInvoiceItem : IDataRow
    {
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("Invoice Number")]
        public string InvoiceNumber { get; set; } = string.Empty;

        /// <summary>
        /// Both date fields default to the moment the object is constructed, not to any invoice or
        /// work time.
        /// </summary>
        [DisplayName("Invoice Date Time")]
        public DateTime InvoiceDateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Without an assignment this holds the enum's zero value.
        /// </summary>
        [DisplayName("Payment Method")]
        public PaymentMethodEnum PaymentMethod { get; set; }

        [DisplayName("Invoice Paid")]
        public bool InvoicePaid { get; set; }

        [DisplayName("Work Date Time")]
        public DateTime WorkDateTime { get; set; } = DateTime.Now;

        [DisplayName("Work Number")]
        public string WorkNumber { get; set; } = string.Empty;

        [DisplayName("Advice")]
        public string Advice { get; set; } = string.Empty;

        [DisplayName("Contact Name")]
        public string ContactName { get; set; } = string.Empty;

        [DisplayName("Address")]
        public string Address { get; set; } = string.Empty;

        [DisplayName("Post Code")]
        public string PostCode { get; set; } = string.Empty;

        [DisplayName("Telephone")]
        public string Telephone { get; set; } = string.Empty;

        [DisplayName("WorkPhone")]
        public string WorkPhone { get; set; } = string.Empty;

        [DisplayName("Mobile")]
        public string Mobile { get; set; } = string.Empty;
      
        [DisplayName("Car Make")]
        public string CarMake { get; set; } = string.Empty;

        [DisplayName("Car Model")]
        public string CarModel { get; set; } = string.Empty;

        [DisplayName("Reg Number")]
        public string RegNumber { get; set; } = string.Empty;

        [DisplayName("VI Number")]
        public string VINnumber { get; set; } = string.Empty;

        /// <summary>
        /// Unlike ID, which starts at -1, VehicleID and CustomerID default to 0.
        /// </summary>
        [DisplayName("Vehicle ID")]
        public int VehicleID { get; set; }

        [DisplayName("Engine Number")]
        public string EngineNumber { get; set; } = string.Empty;

        /// <summary>
        /// Mileage is free text, so nothing here checks it as a number.
        /// </summary>
        [DisplayName("Mileage")]
        public string Mileage { get; set; } = string.Empty;

        [DisplayName("Customer ID")]
        public int CustomerID { get; set; }
    }
}
