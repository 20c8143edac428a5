/*
 * Records one reminder sent for a customer's vehicle as a database row, with its type and message
 * text.
 */
using System;
using System.ComponentModel;
using DatabaseInterface;

namespace QuaraRex.Model
{
    public class ReminderSent : IDataRow
    {
      
     
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;


        [DisplayName("Customer ID")]
        public int CustomerID { get; set; } = -1;
        [DisplayName("Vehicle ID")]
        public int VehicleID { get; set; } = -1;
        [DisplayName("Remainder Type")]
        public RemainderEnum RemainderType { get; set; }
        [DisplayName("Message Sent")]
        public string MessageSent { get; set; }
        /// <summary>
        /// Text in the current culture's short date format, fixed at construction; MessageSent has
        /// no initializer, so it starts null.
        /// </summary>
        [DisplayName("Date Sent")]
        public string DateSent { get; set; } = DateTime.Now.ToShortDateString();
    }
}
