/*
 * Ties the SupplierDetail row type to a table named "SupplierDetails" through the generic
 * DatabaseModel base, which receives the name and an IDatabaseContext. The SetItem and CreateTable
 * overrides only call the base, so all storage behaviour comes from the base class. SupplierDetail
 * itself holds text fields for contact and address details, and ID is its only number.
 */
using DatabaseInterface;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;

namespace QuaraRex.Model
{
    public class SupplierDetails : DatabaseModel<SupplierDetail>
    {
        public SupplierDetails(IDatabaseContext db) : base("SupplierDetails", db)
        {
        }

        /// <summary>
        /// Pass-through override; it returns whatever int the base SetItem returns.
        /// </summary>
        public override int SetItem(SupplierDetail value)
        {
            return base.SetItem(value);
        }

        protected override bool CreateTable()
        {
            return base.CreateTable();
        }
    }

    public class SupplierDetail : IDataRow
    {
        /// <summary>
        /// Unlike the other row types in these files, ID here defaults to 0 rather than -1.
        /// </summary>
        [Description("PRIMARY KEY")]
        public int ID { get; set; }

        [DisplayName("Supplier Name")]
        public string SupplierName { get; set; } = string.Empty;

        [DisplayName("Account Number")]
        public string AccountNumber { get; set; } = string.Empty;

        [DisplayName("Contact Name 1")]
        public string ContactName1 { get; set; } = string.Empty;

        [DisplayName("Contact Name 2")]
        public string ContactName2 { get; set; } = string.Empty;

        [DisplayName("Address")]
        public string Address { get; set; } = string.Empty;

        [DisplayName("Postcode")]
        public string PostCode { get; set; } = string.Empty;

        [DisplayName("Telephone")]
        public string Telephone { get; set; } = string.Empty;

        [DisplayName("Fax")]
        public string Fax { get; set; } = string.Empty;

        [DisplayName("Work Phone")]
        public string WorkPhone { get; set; } = string.Empty;

        [DisplayName("Mobile")]
        public string Mobile { get; set; } = string.Empty;

        [DisplayName("E Mail")]
        public string E_Mail { get; set; } = string.Empty;
    }

}
