/*
 * Describes one customer as a database row: an ID, a customer reference, name and contact fields
 * each tagged with a display name, three untagged send flags, and a ShowSurnameFirst switch that
 * only changes how ToString orders the name. CustomerDetails stores these rows and numbers their
 * references.
 */
using System.ComponentModel;
using DatabaseInterface;

namespace QuaraRex.Model
{
    public class CustomerDetail : IDataRow
    {
        private string _customerRef = string.Empty;

        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("Customer Ref")]
        public string CustomerRef { get; set; } = string.Empty;

        [DisplayName("First Name")]
        public string FirstName { get; set; } = string.Empty;

        [DisplayName("Surname")]
        public string Surname { get; set; } = string.Empty;

        [DisplayName("Address")]
        public string Address { get; set; } = string.Empty;

        [DisplayName("Postcode")]
        public string PostCode { get; set; } = string.Empty;

        [DisplayName("Telephone")]
        public string Telephone { get; set; } = string.Empty;

        [DisplayName("Fax")]
        public string Fax { get; set; } = string.Empty;

        [DisplayName("Work number")]
        public string WorkPhone { get; set; } = string.Empty;

        [DisplayName("Mobile")]
        public string Mobile { get; set; } = string.Empty;

        [DisplayName("Contact name")]
        public string ContactName { get; set; } = string.Empty;

        [DisplayName("E Mail")]
        public string E_Mail { get; set; } = string.Empty;

        public bool SendSMS { get; set; }
        public bool SendEMail { get; set; }
        public bool SendLetter { get; set; }

        /// <summary>
        /// Builds a display name from the two name fields in the order ShowSurnameFirst picks, e.g.
        /// FirstName Ann and Surname Lee give "Lee Ann" when it is true and "Ann Lee" otherwise.
        /// </summary>
        public override string ToString()
        {
            // Two blank names leave only the joining space, which falls back to ContactName.
            var ret = ShowSurnameFirst? Surname + " " + FirstName : FirstName + " " + Surname;
            if (!string.IsNullOrWhiteSpace(ret))
            {
                return ret;
            }
            return this.ContactName;

        }

        /// <summary>
        /// Only read by ToString, and it has no DisplayName, unlike the fields above.
        /// </summary>
        public bool ShowSurnameFirst { get; set; }
    }
}
