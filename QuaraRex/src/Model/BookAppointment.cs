/*
 * Describes one booking row, with a display name on each property and a Description that marks ID
 * as the primary key. Every string starts empty rather than null, and ID starts at -1.
 */
using System;
using System.ComponentModel;
using DatabaseInterface;

namespace QuaraRex.Model
{
    /// <summary>
    /// One booking in the calendar, with the customer's and vehicle's details as they were booked.
    /// </summary>
    public class BookAppointment : IDataRow
    {
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("Appointment Ref")]
        public string AppointmentRef { get; set; } = string.Empty;

        [DisplayName("Customer Ref")]
        public string CustomerRef { get; set; } = string.Empty;

        [DisplayName("Vehicle Ref")]
        public string VehicleRef { get; set; } = string.Empty;

        [DisplayName("Work Number")]
        public string WorkNumber { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to the local time when the object is made, so a new booking has a date before
        /// one is chosen.
        /// </summary>
        [DisplayName("Appointment Date Time")]
        public DateTime AppointmentDateTime { get; set; } = DateTime.Now;

        [DisplayName("First Name")]
        public string FirstName { get; set; } = string.Empty;

        [DisplayName("Surname")]
        public string Surname { get; set; } = string.Empty;

        [DisplayName("Postcode")]
        public string Postcode { get; set; } = string.Empty;

        [DisplayName("Mobile")]
        public string Mobile { get; set; } = string.Empty;

        [DisplayName("Reg Number")]
        public string RegNumber { get; set; } = string.Empty;

        [DisplayName("Summary")]
        public string Summary { get; set; } = string.Empty;

        [DisplayName("Advice")]
        public string Advice { get; set; } = string.Empty;
    }
}
