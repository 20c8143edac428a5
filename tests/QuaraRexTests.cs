/*
 * Checks the program's data factory and two numbering series on SQL Server Compact databases. The
 * first test reads the table list of the shared login and looks for the table of each model the
 * program registers. The second test uses a database of its own, so its numbers start from empty
 * tables. It then follows each series past a stored number and past a reference that does not
 * parse.
 */
using System.Linq;
using DatabaseInterface;
using QuaraRex.Model;
using Xunit;

namespace Tests
{
    public class QuaraRexTests
    {
        [Fact]
        public void LoginCreatesEveryTableTheProgramRegisters()
        {
            // Logs the shared factory in, which builds the tables if this is the run's first
            // login.
            TestDatabase.Garage();
            // Read before any model is asked for: Model<T>() would create a missing one itself.
            var tables = DatabaseFactory.ActiveContext.TableList.ToList();

            // Asking for a model here cannot add its table to the list, because the list was
            // copied before this line.
            Assert.Contains(DatabaseFactory.Model<CustomerDetails>().TableName, tables);
            Assert.Contains(DatabaseFactory.Model<VehicleDetails>().TableName, tables);
            Assert.Contains(DatabaseFactory.Model<WorkDetails>().TableName, tables);
            Assert.Contains(DatabaseFactory.Model<CustomerInvoice>().TableName, tables);
            Assert.Contains(DatabaseFactory.Model<StockList>().TableName, tables);
            Assert.Contains(DatabaseFactory.Model<SupplierDetails>().TableName, tables);
            Assert.Contains(DatabaseFactory.Model<BookAppointments>().TableName, tables);
            Assert.Contains(DatabaseFactory.Model<StaffProfilesModel>().TableName, tables);
        }

        [Fact]
        public void AppointmentAndInvoiceNumbersContinueTheirSeries()
        {
            // A private database keeps rows from other tests out of the series, so the first
            // numbers are known.
            var context = TestDatabase.NewSqlCompact();
            var appointments = new BookAppointments(context);
            var invoices = new CustomerInvoice(context);
            // An empty table starts each series at 1, padded after its prefix to four digits for
            // AREF and five for INV.
            Assert.Equal("AREF0001", appointments.NewAppointmentRef());
            Assert.Equal("INV00001", invoices.NewInvoiceNumber());

            // After a stored 41 each series goes on at 42.
            appointments.SetItem(new BookAppointment { AppointmentRef = "AREF0041" });
            invoices.SetItem(new CustomerInvoiceItem { InvoiceNumber = "INV00041" });
            Assert.Equal("AREF0042", appointments.NewAppointmentRef());
            Assert.Equal("INV00042", invoices.NewInvoiceNumber());

            // A number that does not parse falls back to the table's largest ID plus one.
            appointments.SetItem(new BookAppointment { AppointmentRef = "B" });
            // The table now holds two appointments, "AREF0041" and "B", so with IDs 1 and 2 the
            // fallback gives 2 + 1 = 3.
            Assert.Equal("AREF0003", appointments.NewAppointmentRef());
        }
    }
}
