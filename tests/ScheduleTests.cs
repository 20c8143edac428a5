/*
 * Checks bookings and work lines in the shared garage database, and the lists built over them.
 * These cover booking lookup by work number, line totals with quantity and VAT, and invoice list
 * edits and saving. They also cover repair list job totals, job sheet lines and the unpaid-work
 * list. Each test makes its own work numbers and references from GUIDs, so rows stored by other
 * tests never join its jobs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using DatabaseInterface;
using QuaraRex.Model;
using QuaraRex.Views.ScheduleAppointment.Controls;
using QuaraRex.Views.VehicleRepair.Control;
using Xunit;

namespace Tests
{
    public class ScheduleTests
    {
        /// <summary>
        /// A GUID-based work number keeps each test's lines in a job of their own.
        /// </summary>
        private static string NewWorkNumber()
        {
            return "WRK-" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Stores one line through the factory's WorkDetails model; the vehicle reference is left
        /// empty unless a list needs to find lines by vehicle.
        /// </summary>
        private static void Line(string workNumber, double unitPrice, int qty, double dQty, double vat, string vehicleRef = "")
        {
            DatabaseFactory.Model<WorkDetails>().SetItem(new WorkDetail
            {
                WorkNumber = workNumber, VehicleRef = vehicleRef, UnitPrice = unitPrice, Qty = qty, DQty = dQty, VAT = vat
            });
        }

        [Fact]
        public void BookingIsSavedAndFoundAgainByItsWorkNumber()
        {
            TestDatabase.Garage();
            var bookings = DatabaseFactory.Model<BookAppointments>();
            var workNumber = NewWorkNumber();
            var reference = bookings.NewAppointmentRef();

            // SetItem returns the new row's ID, which both lookups below must give back.
            var id = bookings.SetItem(new BookAppointment { AppointmentRef = reference, WorkNumber = workNumber, Summary = "Brakes" });

            Assert.Equal(id, bookings.GetItemByWorkNumber(workNumber).ID);
            Assert.Equal("Brakes", bookings.GetItem(id).Summary);
            // Once stored, a reference is taken, so the next one must differ.
            Assert.NotEqual(reference, bookings.NewAppointmentRef());
            // An empty work number finds no booking and gives null.
            Assert.Null(bookings.GetItemByWorkNumber(string.Empty));
        }

        // Qty counts when DQty is 0, DQty wins otherwise; VAT is a percentage of the line.
        [Theory]
        [InlineData(10, 3, 0, 20, 36)]
        [InlineData(12.5, 5, 1.5, 0, 18.75)]
        public void WorkDetailTotalTakesItsQuantityAndVat(double unitPrice, int qty, double dQty, double vat, double total)
        {
            // Worked cases: 10 × 3 = 30 plus 20% VAT gives 36; 12.5 × 1.5 = 18.75 with no VAT, and
            // the Qty of 5 is ignored.
            Assert.Equal(total, new WorkDetail { UnitPrice = unitPrice, Qty = qty, DQty = dQty, VAT = vat }.Total);
        }

        [Fact]
        public void InvoiceListTotalsItsLinesAndSavesThemUnderTheJobHeader()
        {
            TestDatabase.Garage();
            var workNumber = NewWorkNumber();
            // The first line is 10 × 2 = 20 with 4 of VAT; the second is 4 × 1.5 = 6 with none.
            Line(workNumber, 10, 2, 0, 20);
            Line(workNumber, 4, 0, 1.5, 0);

            var list = new VehicleInvoiceList(workNumber, null);
            // The price total before VAT is 20 + 6 = 26, VAT is 4 and the total is 30; the doubles
            // are compared to six places.
            Assert.Equal(26, list.TotalUnitPrice, 6);
            Assert.Equal(4, list.VATValue, 6);
            Assert.Equal(30, list.Total);

            // An edited quantity reworks the line and the list's totals, and tells the view.
            VehicleInvoiceList updated = null;
            // The view is told through this callback, which receives the list itself.
            list.UpdateView = x => updated = x;
            list[0].StrQTY = "3";
            Assert.Same(list, updated);
            Assert.Equal(36, list[0].Total, 6);
            Assert.Equal(36, list.TotalUnitPrice, 6);

            // Saving under a job header gives every line the header's mechanic and returns true.
            Assert.True(list.Save(new WorkDetail { WorkNumber = workNumber, Mechanic = "Sam", CustomerName = "A Driver" }));
            var rows = DatabaseFactory.Model<WorkDetails>().GetItems(workNumber).OrderBy(x => x.ID).ToArray();
            Assert.Equal(2, rows.Length);
            Assert.All(rows, x => Assert.Equal("Sam", x.Mechanic));
            // The quantity typed into StrQTY is stored as DQty, so the stored line still totals
            // 36.
            Assert.Equal(3, rows[0].DQty);
            Assert.Equal(36, rows[0].Total, 6);
            // A list read again from the saved rows reports nothing changed.
            Assert.False(new VehicleInvoiceList(workNumber, null).HasChanged);
        }

        // Under a comma-decimal culture a line reads back the price and VAT it shows.
        [Fact]
        public void InvoiceLinesKeepTheirPriceAndVatUnderACommaDecimalCulture()
        {
            TestDatabase.Garage();
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The de-DE culture writes 12.5 as "12,5", so each line must parse its own text
                // with the same culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var workNumber = NewWorkNumber();
                // One line of 12.5 × 2 = 25 plus 20% VAT.
                Line(workNumber, 12.5, 0, 2, 20);

                var list = new VehicleInvoiceList(workNumber, null);
                // Loading alone must not count as an edit.
                Assert.False(list.HasChanged);
                list[0].StrQTY = "3";
                // 12.5 × 3 = 37.5 plus 20% gives 45; a price or VAT read wrongly from its text
                // would give another total.
                Assert.Equal(45, list.Total);
            }
            finally
            {
                // Restores the thread's culture so later tests parse numbers as before.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RepairListTotalIsTheSumOfTheJobsLines()
        {
            TestDatabase.Garage();
            // A GUID vehicle reference means only this test's lines belong to this vehicle.
            var vehicle = new VehicleDetail { VehicleRef = "VREF-" + Guid.NewGuid().ToString("N"), CarModel = "Estate" };
            var workNumber = NewWorkNumber();
            Line(workNumber, 10, 1, 0, 20, vehicle.VehicleRef);
            Line(workNumber, 5, 2, 0, 0, vehicle.VehicleRef);

            // Two lines under one work number make a single job in the vehicle's repair list.
            var job = new VehicleRepairList(vehicle, null).Single();

            Assert.Equal(workNumber, job.WorkNumber);
            // 10 plus 20% is 12, and 5 × 2 = 10 with no VAT, for 22.
            Assert.Equal(22, job.SummaryTotal, 6);
        }

        /// <summary>
        /// The "JobSheet" skin's script (compiled into the tests, as the program compiles it at run
        /// time): new lines carry the IDs the work-to-do dialog finds the customer and vehicle by.
        /// </summary>
        [Fact]
        public void JobSheetLinesTakeTheBookingsCustomerAndVehicleIds()
        {
            TestDatabase.Garage();
            // A unique reference and name keep this customer apart from every other stored
            // customer.
            var customer = new CustomerDetail { CustomerRef = "CREF-" + Guid.NewGuid().ToString("N"), ContactName = "Job " + Guid.NewGuid().ToString("N") };
            DatabaseFactory.Model<CustomerDetails>().SetItem(customer);
            // customer.ID is read after SetItem, so the vehicle points at the stored customer.
            var vehicle = new VehicleDetail { VehicleRef = "VREF-" + Guid.NewGuid().ToString("N"), CustomerID = customer.ID, RegNumber = "AB12 CDE" };
            DatabaseFactory.Model<VehicleDetails>().SetItem(vehicle);
            var sheet = new QuaraRex.Skins.JobSheetViewModel();
            // The booking carries only references; the sheet must turn them into the IDs of the
            // stored rows.
            sheet.UpdateView(new BookAppointment { CustomerRef = customer.CustomerRef, VehicleRef = vehicle.VehicleRef });

            // The new line is given no IDs; the sheet has to fill them in as the line joins its
            // collection.
            sheet.Lines.Add(new WorkDetail { Description = "Brakes" });

            var line = sheet.GetCollection<WorkDetail>().Single();
            Assert.Equal(new[] { customer.ID, vehicle.ID }, new[] { line.CustomerID, line.VehicleID });
            // Guards against both IDs staying at zero, where the equality above would pass with
            // nothing filled in.
            Assert.True(customer.ID > 0 && vehicle.ID > 0);
        }

        [Fact]
        public void UnpaidListHidesAPaidJobUnlessShowAll()
        {
            TestDatabase.Garage();
            var customerRef = "CREF-" + Guid.NewGuid().ToString("N");
            DatabaseFactory.Model<CustomerDetails>().SetItem(new CustomerDetail { CustomerRef = customerRef, ContactName = "A Driver" });
            var paid = NewWorkNumber();
            var unpaid = NewWorkNumber();
            // Two jobs for one customer, and only the first gets a paid invoice.
            DatabaseFactory.Model<WorkDetails>().SetItem(new WorkDetail { WorkNumber = paid, CustomerRef = customerRef });
            DatabaseFactory.Model<WorkDetails>().SetItem(new WorkDetail { WorkNumber = unpaid, CustomerRef = customerRef });
            DatabaseFactory.Model<CustomerInvoice>().SetItem(new CustomerInvoiceItem { WorkNumber = paid, InvoicePaid = true });

            var list = new CustomerInvoiceCtrlModel();
            // Fills WorkInProgress from the stored jobs and invoices.
            list.UpdateView();
            var shown = list.WorkInProgress.Select(x => x.WorkNumber).ToList();
            Assert.Contains(unpaid, shown);
            Assert.DoesNotContain(paid, shown);
            // The name comes from the customer record matched by CustomerRef, since the work line
            // holds only the reference.
            Assert.Equal("A Driver", list.WorkInProgress.Single(x => x.WorkNumber == unpaid).CustomerName);

            // Setting IsShowAll redraws the list with no further UpdateView call, and the paid job
            // comes back.
            list.IsShowAll = true;
            Assert.Contains(paid, list.WorkInProgress.Select(x => x.WorkNumber));
        }
    }
}
