/*
 * Describes one staff member as a database row: a staff reference, names, birth and employment
 * dates, contact details, a left-employment flag, position, previous employment and education.
 * ShowSurnameFirst only controls the name order in ToString. StaffProfilesModel stores these rows
 * and numbers their references.
 */
using System;
using System.ComponentModel;
using DatabaseInterface;

namespace QuaraRex.Model
{
    public class StaffProfile : IDataRow
    {
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("Staff Profile Ref")]
        public string StaffProfileRef { get; set; } = string.Empty;

        [DisplayName("First Name")]
        public string Firstname { get; set; } = string.Empty;

        [DisplayName("Surname")]
        public string Surname { get; set; } = string.Empty;

        /// <summary>
        /// All three date fields, EmploymentEndDate included, default to the moment the object is
        /// constructed.
        /// </summary>
        [DisplayName("Date of birth")]
        public DateTime DateOfBirth { get; set; } = DateTime.Now;

        [DisplayName("Address")]
        public string Address { get; set; } = string.Empty;

        [DisplayName("Postcode")]
        public string PostCode { get; set; } = string.Empty;

        [DisplayName("Telephone")]
        public string Telephone { get; set; } = string.Empty;

        [DisplayName("Mobile")]
        public string Mobile { get; set; } = string.Empty;

        [DisplayName("Has left Employment")]
        public bool HasLeft { get; set; } = false;

        [DisplayName("E Mail")]
        public string E_Mail { get; set; } = string.Empty;

        [DisplayName("Staff Position")]
        public string StaffPosition { get; set; } = string.Empty;

        [DisplayName("Employment start date")]
        public DateTime EmploymentStartDate { get; set; } = DateTime.Now;

        [DisplayName("Employment end date")]
        public DateTime EmploymentEndDate { get; set; } = DateTime.Now;


        [DisplayName("Previous Employment")]
        public string PreviousEmployment { get; set; } = string.Empty;
        [DisplayName("Education")]
        public string Education { get; set; } = string.Empty;


        /// <summary>
        /// Has no DisplayName, unlike the fields above.
        /// </summary>
        public bool ShowSurnameFirst { get; set; }

        /// <summary>
        /// Unlike CustomerDetail.ToString there is no fallback, so two empty names give a single
        /// space; Firstname Sam and Surname Roe give "Roe Sam" with ShowSurnameFirst set.
        /// </summary>
        public override string ToString()
        {
            return this.ShowSurnameFirst ? this.Surname + " " + this.Firstname : this.Firstname + " " + this.Surname;
        }
    }
}
