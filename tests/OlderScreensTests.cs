/*
 * Runs parts of the older screens' view models against the garage database from
 * TestDatabase.Garage. The checks cover finding duplicate customers, moving a customer's vehicle
 * with its work and invoice rows to another customer, and the page layouts used for the invoice.
 * Rows get unique names and random digit strings so rows already in that database don't join the
 * matches. The page-layout test instead links a new settings database under
 * DatabaseLinks.Content's default name before PageLayoutModel reads it.
 */
using System;
using System.Data;
using System.Linq;
using DatabaseInterface;
using DatabaseInterface.SQLDatabase;
using QuaraRex.Document;
using QuaraRex.Model;
using QuaraRex.ViewModels;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The older screens' jobs that reach the database without WPF: duplicate customers, the merge
    /// of one into another, and the page layouts the invoice is drawn from.
    /// </summary>
    public class OlderScreensTests
    {
        /// <summary>
        /// Gives nine random digits, since Next excludes its upper bound. Seeding from a new Guid's
        /// hash keeps calls made in quick succession from sharing a seed and so a value.
        /// </summary>
        private static string Digits()
        {
            return new Random(Guid.NewGuid().GetHashCode()).Next(100000000, 999999999).ToString();
        }

        private static CustomerDetail AddCustomer(string name, string telephone, string mobile)
        {
            var customer = new CustomerDetail { ContactName = name, Telephone = telephone, Mobile = mobile };
            // The key SetItem returns is written back, so later lookups and the asserted IDs match
            // the stored row.
            customer.ID = DatabaseFactory.Model<CustomerDetails>().SetItem(customer);
            return customer;
        }

        [Fact]
        public void DuplicatesShareTheNameAndTheTelephoneOrMobileDigits()
        {
            TestDatabase.Garage();
            var name = "Dup " + Guid.NewGuid().ToString("N");
            string telephone = Digits(), mobile = Digits();
            // first and sameTelephone share the telephone digits once "0", "(0) " and "-" are
            // reduced to digits. sameMobile matches first on mobile digits ("07 " against "07-")
            // with a name padded with spaces. The fourth customer has new digits and the fifth
            // another name, so neither joins.
            var first = AddCustomer(name, "0" + telephone, "07 " + mobile);
            var sameTelephone = AddCustomer(name, "(0) " + telephone + "-", "");
            var sameMobile = AddCustomer(" " + name + " ", "", "07-" + mobile);
            AddCustomer(name, Digits(), Digits());
            AddCustomer("Other " + name, "0" + telephone, "07" + mobile);

            // Assert.Single with the name checks that exactly one key equals it.
            var dict = new CustomerDict(null);

            Assert.Single(dict.Keys, name);
            Assert.Equal(new[] { first.ID, sameTelephone.ID, sameMobile.ID }, dict.GetValue(name).Select(x => x.ID).OrderBy(x => x));
        }

        [Fact]
        public void MergeMovesTheVehicleWithItsWorkAndInvoicesToTheTarget()
        {
            TestDatabase.Garage();
            var target = AddCustomer("Target " + Guid.NewGuid().ToString("N"), Digits(), "");
            // The target gets a customer reference so the merge can be seen copying it onto the
            // vehicle and work rows.
            target.CustomerRef = "CREF-T" + target.ID;
            DatabaseFactory.Model<CustomerDetails>().SetItem(target);
            var removed = AddCustomer("Removed " + Guid.NewGuid().ToString("N"), Digits(), "");
            var vehicles = DatabaseFactory.Model<VehicleDetails>();
            var vehicle = new VehicleDetail { CustomerID = removed.ID, RegNumber = "M" + Digits() };
            vehicle.ID = vehicles.SetItem(vehicle);
            var work = new WorkDetail { VehicleID = vehicle.ID, CustomerID = removed.ID, WorkNumber = "WRK-M" + vehicle.ID };
            work.ID = DatabaseFactory.Model<WorkDetails>().SetItem(work);
            var invoice = new CustomerInvoiceItem { VehicleID = vehicle.ID, CustomerID = removed.ID, WorkNumber = work.WorkNumber };
            invoice.ID = DatabaseFactory.Model<CustomerInvoice>().SetItem(invoice);

            var item = new CustomerVehicleItem(removed, vehicle);
            // WorkNumbers lists the vehicle's work numbers, each followed by a comma and a space.
            Assert.Equal(work.WorkNumber + ", ", item.WorkNumbers);
            // The merge must write the target's ID and reference onto the vehicle, add its contact
            // name on the work row, and give the invoice its ID; the item then shows the target's
            // name.
            item.ResetWorkDetails(target, vehicle);

            var storedVehicle = vehicles.GetItem(vehicle.ID);
            var storedWork = DatabaseFactory.Model<WorkDetails>().GetItem(work.ID);
            Assert.Equal(new object[] { target.ID, target.CustomerRef }, new object[] { storedVehicle.CustomerID, storedVehicle.CustomerRef });
            Assert.Equal(new object[] { target.ID, target.CustomerRef, target.ContactName },
                new object[] { storedWork.CustomerID, storedWork.CustomerRef, storedWork.CustomerName });
            Assert.Equal(target.ID, DatabaseFactory.Model<CustomerInvoice>().GetItem(invoice.ID).CustomerID);
            Assert.Equal(target.ContactName, item.CustomerName);
        }

        /// <summary>
        /// PageLayoutModel keeps its layouts in the settings database (Default.sdf); a new .sdf
        /// stands in for it, linked under its name before the model first reads it.
        /// </summary>
        private static void UseNewSettingsDatabase()
        {
            var settings = TestDatabase.SqlCompact();
            new SQLContext(settings).CreateDatabase();
            DatabaseLinks.Content[DatabaseLinks.Content.DefaultDatabase] = new DataTableModel(settings);
        }

        [Fact]
        public void PageLayoutsStartWithTheInvoicePageAndKeepTheirOrientation()
        {
            UseNewSettingsDatabase();
            var layouts = new PageLayoutModel();
            // A new settings database starts with the Customer Invoice page in portrait. Its
            // controls include a data grid 610 wide and an Invoice number text box.
            Assert.Equal(PageLayoutType.Portrait, layouts.GetIndexPage(PageLayoutModel.CustomerInvoice).PageLayout);

            var rows = DatabaseLinks.Content.GetDefaultDatabase().DB
                .ExecuteSQL("SELECT CtrlType, ColReference, SizeWidth FROM PageLayoutList WHERE PageName = 'Customer Invoice'").Rows.Cast<DataRow>().ToList();
            Assert.Contains(rows, x => x["CtrlType"].ToString() == "DataGridCtrl" && Convert.ToDouble(x["SizeWidth"]) == 610);
            Assert.Contains(rows, x => x["CtrlType"].ToString() == "TextBoxCtrl" && x["ColReference"].ToString() == "Invoice number");

            // A page not stored reads as ID 0; the first write inserts it, later ones update it.
            var page = new PageLayoutIndex { PageName = "Page " + Guid.NewGuid().ToString("N"), PageLayout = PageLayoutType.Landscape };
            Assert.Equal(0, layouts.GetIndexPage(page.PageName).ID);
            page.ID = layouts.SetLayoutIndexItem(page);
            page.PageLayout = PageLayoutType.Portrait;
            // The second write returns the same ID, so it updated the page rather than adding
            // another.
            Assert.Equal(page.ID, layouts.SetLayoutIndexItem(page));

            var stored = layouts.GetIndexPage(page.PageName);
            Assert.Equal(new object[] { page.ID, PageLayoutType.Portrait }, new object[] { stored.ID, stored.PageLayout });
        }
    }
}
