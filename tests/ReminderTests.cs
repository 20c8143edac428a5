/*
 * Checks the reminder detail built from a vehicle and its customer: its due date, the number to
 * text and its reference. It also checks the record of sent reminders in the shared garage
 * database. That record keeps one row for each reminder type of a vehicle and customer, so
 * re-sending one type leaves the other's row alone.
 */
using System;
using System.Linq;
using DatabaseInterface;
using QuaraRex.CustomerReminder.Control;
using QuaraRex.Model;
using Xunit;

namespace Tests
{
    public class ReminderTests
    {
        [Fact]
        public void ReminderFallsDueThisYearAndTextsTheCustomersMobile()
        {
            // Dates come from the current year so the test holds whenever it runs.
            int year = DateTime.Now.Year;
            // The three random characters give each run its own registration.
            var vehicle = new VehicleDetail
            {
                RegNumber = "RT10 " + Guid.NewGuid().ToString("N").Substring(0, 3),
                MOTdate = new DateTime(year - 1, 3, 15).ToShortDateString(),
                Servicedate = new DateTime(year - 1, 9, 2).ToShortDateString()
            };
            var customer = new CustomerDetail { CustomerRef = "CREF0010", Mobile = "07700900123", Telephone = "01632960001" };

            // The reminder type picks the date: MOT reads MOTdate and Service reads Servicedate.
            var mot = new CustomerReminderDetail(RemainderEnum.MOT, customer, vehicle);
            var service = new CustomerReminderDetail(RemainderEnum.Service, customer, vehicle);
            // A date from last year moves into this year with its day and month kept: 15 March
            // last year becomes 15 March this year.
            Assert.Equal(new DateTime(year, 3, 15), mot.DueDateTime);
            Assert.Equal(new DateTime(year, 9, 2), service.DueDateTime);
            // Mobile is the number texted when both Mobile and Telephone are set.
            Assert.Equal("07700900123", mot.PhoneNumber);
            // ProfileRef is the customer reference and the registration joined by " : ".
            Assert.Equal("CREF0010 : " + vehicle.RegNumber, mot.ProfileRef);

            // A vehicle whose customer is gone has no number to text.
            Assert.Null(new CustomerReminderDetail(RemainderEnum.MOT, null, vehicle).PhoneNumber);
        }

        [Fact]
        public void SentRemindersAreKeptApartPerReminderType()
        {
            TestDatabase.Garage();
            var sent = DatabaseFactory.Model<ReminderSentModel>();
            // Masking with int.MaxValue clears the sign bit, so the random vehicle ID is never
            // negative and keeps these rows apart from other tests' rows.
            int vehicleId = Guid.NewGuid().GetHashCode() & int.MaxValue;
            sent.SetItem(new ReminderSent { VehicleID = vehicleId, CustomerID = 10, RemainderType = RemainderEnum.MOT, MessageSent = "MOT due" });
            var service = new ReminderSent { VehicleID = vehicleId, CustomerID = 10, RemainderType = RemainderEnum.Service, MessageSent = "Service due" };
            // The two rows differ only in their reminder type.
            sent.SetItem(service);

            // Sending the service reminder again replaces its own record, as the send callback does.
            sent.DeleteItem(service.ID);
            service.MessageSent = "Service due again";
            sent.SetItem(service);

            // Single throws on a second match, so it also proves that the re-send left one service
            // row.
            var rows = sent.GetItems().Where(x => x.VehicleID == vehicleId && x.CustomerID == 10).ToList();
            Assert.Equal("MOT due", rows.Single(x => x.RemainderType == RemainderEnum.MOT).MessageSent);
            Assert.Equal("Service due again", rows.Single(x => x.RemainderType == RemainderEnum.Service).MessageSent);
        }
    }
}
