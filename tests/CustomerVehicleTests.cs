/*
 * Exercises the customer and vehicle detail models and the tables behind them through xUnit facts.
 * Most facts start with TestDatabase.Garage and pick out their rows by names and references made
 * unique with Unique, so rows stored by other facts cannot match. The reference-series facts
 * instead each take a fresh SQL Compact context from TestDatabase.NewSqlCompact, whose tables
 * start empty. Each fact drives a model in the order its window does: UpdateView with a detail,
 * then the make list, then a pick. It then reads back what was stored through DatabaseFactory or
 * the table objects.
 */
using System;
using System.Linq;
using DatabaseInterface;
using QuaraRex.Model;
using QuaraRex.ViewModels;
using QuaraRex.Views.Custormer.Control;
using QuaraRex.Views.Vehicle.Control;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The customer and vehicle screens' detail models, as their windows drive them, on the
    /// program's data factory.
    /// </summary>
    public class CustomerVehicleTests
    {
        /// <summary>
        /// Takes eight upper-case hex digits from a new GUID, such as "3F2A9C01", so that names,
        /// registrations and references built from it do not collide with stored rows.
        /// </summary>
        private static string Unique()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        [Fact]
        public void CustomerSavedByTheDetailControlKeepsItsReferenceAndIsFoundAgain()
        {
            TestDatabase.Garage();
            var name = "Ann" + Unique();
            var customer = new CustomerDetailCtrlModel();
            customer.UpdateView(new CustomerDetail());
            customer.Firstname = name;
            customer.Surname = "Smith";
            customer.Address = "1 High Street";
            customer.PostCode = "AB1 2CD";
            // The model reports no change after four fields are typed, and only reports one once
            // Mobile is set. ContactName is the first name and surname joined by a space.
            Assert.False(customer.HasChanged());
            customer.Mobile = "07000 000000";
            Assert.Equal(name + " Smith", customer.ContactName);
            Assert.True(customer.HasChanged());

            // Apply stores the customer and gives it a reference beginning with CREF; after that,
            // nothing counts as changed.
            customer.Apply();
            var reference = customer.CustomerRef;
            Assert.StartsWith("CREF", reference);
            Assert.False(customer.HasChanged());

            // A stored customer keeps its contact name; a second save updates the same row.
            customer.Surname = "Jones";
            Assert.Equal(name + " Smith", customer.ContactName);
            customer.Apply();
            Assert.Equal(reference, customer.CustomerRef);
            // Filtering by the unique first name leaves only this fact's row. A single entry with
            // the new surname therefore proves the second Apply updated that row rather than
            // adding one.
            var stored = DatabaseFactory.Model<CustomerDetails>().GetItems().Where(x => x.FirstName == name).ToList();
            Assert.Equal(new[] { reference + " Jones" }, stored.Select(x => x.CustomerRef + " " + x.Surname));

            // A new model given only the reference must load the stored fields back, including the
            // changed surname.
            var found = new CustomerDetailCtrlModel();
            found.UpdateView(reference);
            Assert.Equal(new[] { name, "Jones", "AB1 2CD" }, new[] { found.Firstname, found.Surname, found.PostCode });
        }

        /// <summary>
        /// Returns a model holding a blank vehicle with the make list loaded, a fresh customer
        /// reference and a mileage of 1000. The registration is set after the list is loaded.
        /// </summary>
        private static VehicleDetailCtrlModel NewVehicle(string regNumber)
        {
            // As AddNewVehicleView opens it: a blank vehicle, then the make list on load.
            var vehicle = new VehicleDetailCtrlModel();
            var blank = new VehicleDetail();
            vehicle.UpdateView(blank);
            vehicle.UpdateView();
            vehicle.UpdateCarMakeItem(blank);
            vehicle.RegNumber = regNumber;
            vehicle.CustomerRef = "CREF" + Unique();
            vehicle.Mileage = "1000";
            return vehicle;
        }

        [Fact]
        public void VehicleSavedByTheDetailControlUpdatesTheRowOfAStoredRegistration()
        {
            TestDatabase.Garage();
            var reg = "Q" + Unique();
            var make = "Make" + Unique();
            // The registration is typed in lower case with a space after three characters. The
            // next assertion needs the model to turn "q3f 2a9c01" back into "Q3F2A9C01".
            var vehicle = NewVehicle(reg.ToLower().Insert(3, " "));
            Assert.Equal(reg, vehicle.RegNumber);
            Assert.False(vehicle.VehicleExists);
            // A make and a model typed, as the editable lists hand them on.
            vehicle.CarMakeText = make;
            vehicle.CarModelText = "Estate";
            // Typed text in the editable lists must reach CarMake and CarModel and count as a
            // change.
            Assert.Equal(new[] { make, "Estate" }, new[] { vehicle.CarMake, vehicle.CarModel });
            Assert.True(vehicle.VehicleDetailsChanged());

            vehicle.Apply();
            var reference = vehicle.VehicleRef;
            Assert.StartsWith("VREF", reference);
            Assert.False(vehicle.VehicleDetailsChanged());

            // The same registration with the space in another place, such as "Q3 F2A9C01", must be
            // recognised as the stored vehicle.
            var again = NewVehicle(reg.Insert(2, " "));
            Assert.True(again.VehicleExists);
            // The stored make, picked from the list, brings its make and its models.
            again.CarMakeItem = again.VehicleList.Single(x => x.CarMake == make);
            Assert.Equal(make, again.CarMake);
            Assert.Equal(new[] { "Estate" }, again.CarModelList.Select(x => x.CarModel));
            // Saving again must keep the first VREF and leave exactly one row for the
            // registration, now carrying the second model's customer reference.
            again.Apply();
            Assert.Equal(reference, again.VehicleRef);
            var stored = DatabaseFactory.Model<VehicleDetails>().GetItems().Where(x => x.RegNumber == reg).ToList();
            Assert.Equal(new[] { reference + " " + again.CustomerRef }, stored.Select(x => x.VehicleRef + " " + x.CustomerRef));

            // A vehicle shown (as VehicleDetailView loads it) whose make is spelt unlike any entry
            // of the make list keeps its own make and finds its models.
            var shown = new VehicleDetailCtrlModel();
            shown.UpdateView(new VehicleDetail { CarMake = make.ToLower(), CarModel = "Estate" });
            shown.UpdateView();
            Assert.Equal(make.ToLower(), shown.CarMake);
            Assert.Equal(new[] { "Estate" }, shown.CarModelList.Select(x => x.CarModel));
        }

        /// <summary>
        /// A stored vehicle shown as VehicleDetailView loads it: the make list arrives, its ComboBox
        /// selects the entry at the index it is bound to (as WPF does with SelectedIndex), then the
        /// page picks the vehicle's make.
        /// </summary>
        [Fact]
        public void StoredVehicleShowsAndKeepsItsOwnMakeAndModelUntilAnotherIsPicked()
        {
            TestDatabase.Garage();
            var vehicles = DatabaseFactory.Model<VehicleDetails>();
            var other = "First" + Unique();
            // A vehicle of a different make is stored so the make list holds a second entry that a
            // later pick can switch to.
            vehicles.SetItem(new VehicleDetail { CarMake = other, CarModel = "Focus", RegNumber = "F" + Unique() });
            var make = "Make" + Unique();
            var stored = new VehicleDetail { CarMake = make, CarModel = "Astra", RegNumber = "A" + Unique(), CustomerRef = "CREF" + Unique(), Mileage = "1000" };
            vehicles.SetItem(stored);

            var shown = new VehicleDetailCtrlModel();
            shown.UpdateView(stored);
            shown.UpdateView();
            // This imitates WPF selecting by SelectedIndex. A negative index means no entry is
            // selected, so nothing is picked before the page's own pick.
            if (shown.CarMakeIndex >= 0)
                shown.CarMakeItem = shown.VehicleList[shown.CarMakeIndex];
            shown.UpdateCarMakeItem(stored);
            // After the index pick and UpdateCarMakeItem, the plain fields and the selected items
            // must all still show the vehicle's own make and model, with no change counted.
            Assert.Equal(new[] { make, "Astra", make, "Astra" }, new[] { shown.CarMake, shown.CarModel, shown.CarMakeItem.CarMake, shown.CarModeltem.CarModel });
            Assert.False(shown.VehicleDetailsChanged());

            // Picking the other make must count as a change, and Apply must store that make's
            // model, Focus, in place of Astra.
            shown.CarMakeItem = shown.VehicleList.Single(x => x.CarMake == other);
            Assert.True(shown.VehicleDetailsChanged());
            shown.Apply();
            Assert.Equal(new[] { other, "Focus" }, new[] { vehicles.GetItem(stored.ID).CarMake, vehicles.GetItem(stored.ID).CarModel });
        }

        [Fact]
        public void VehicleListRowKeepsANewRegistrationWhenItsOwnerIsPickedAgain()
        {
            // This fact needs no database: the row is built from a one-owner list, a vehicle and
            // an empty work list.
            var owner = new CustomerDetail { ID = 7, ContactName = "Ann Smith" };
            var row = new VehicleItem(new[] { owner }, new VehicleDetail { CustomerID = 7, RegNumber = "AB12CDE" }, new WorkDetail[0]);
            // A new registration is typed, then the same owner is picked again by its display
            // name. The row must still count as changed, so the second pick must not undo the
            // edit.
            row.RegNumber = "xy12 zzz";
            row.OwnerDetails = VehicleItem.GetName(owner);
            Assert.True(row.HasChanged);
        }

        [Fact]
        public void CustomerVehiclesAreTheVehiclesOfItsReference()
        {
            TestDatabase.Garage();
            var vehicles = DatabaseFactory.Model<VehicleDetails>();
            // The apostrophe in the reference requires the lookup to find rows whose value
            // contains a quote.
            var customer = new CustomerDetail { CustomerRef = "O'REF" + Unique() };
            vehicles.SetItem(new VehicleDetail { CustomerRef = customer.CustomerRef, RegNumber = "R1" + Unique() });
            vehicles.SetItem(new VehicleDetail { CustomerRef = customer.CustomerRef, RegNumber = "R2" + Unique() });
            vehicles.SetItem(new VehicleDetail { CustomerRef = "CREF" + Unique(), RegNumber = "R3" + Unique() });

            var found = vehicles.GetCustomerVehicle(customer);
            // Only the two vehicles with this reference may come back, not the third.
            // Registrations are compared by their first two characters and sorted, since the
            // lookup's order is not asserted.
            Assert.Equal(new[] { "R1", "R2" }, found.Select(x => x.RegNumber.Substring(0, 2)).OrderBy(x => x));
        }

        [Fact]
        public void DuplicateGroupsListEachNameOnceAndShowAllItsGroups()
        {
            TestDatabase.Garage();
            string unnumbered = "Nonum " + Unique(), twice = "Twice " + Unique();
            // One name is stored twice with no telephone or mobile. The other is stored as two
            // customers sharing a telephone and two sharing a mobile.
            foreach (var customer in new[]
            {
                new CustomerDetail { ContactName = unnumbered }, new CustomerDetail { ContactName = unnumbered },
                new CustomerDetail { ContactName = twice, Telephone = "0111" }, new CustomerDetail { ContactName = twice, Telephone = "0111" },
                new CustomerDetail { ContactName = twice, Mobile = "0777" }, new CustomerDetail { ContactName = twice, Mobile = "0777" }
            })
                DatabaseFactory.Model<CustomerDetails>().SetItem(customer);

            // The dictionary, built with null, must leave out the name with no number and list the
            // other name once. That name must give all four of its customers.
            var dict = new CustomerDict(null);
            var keys = dict.Keys;
            Assert.DoesNotContain(unnumbered, keys);
            Assert.Single(keys, twice);
            Assert.Equal(4, dict.GetValue(twice).Length);
        }

        [Fact]
        public void CustomerAndVehicleReferencesContinueTheirSeries()
        {
            var context = TestDatabase.NewSqlCompact();
            var customers = new CustomerDetails(context);
            var vehicles = new VehicleDetails(context);
            // In a fresh context both series start at 0001, padded to four digits.
            Assert.Equal(new[] { "CREF0001", "VREF0001" }, new[] { customers.NewCustomerRef(), vehicles.NewVehicleRef() });

            customers.SetItem(new CustomerDetail { CustomerRef = "CREF0041" });
            vehicles.SetItem(new VehicleDetail { VehicleRef = "VREF0041" });
            // After references ending in 0041, the next ones continue at 0042.
            Assert.Equal(new[] { "CREF0042", "VREF0042" }, new[] { customers.NewCustomerRef(), vehicles.NewVehicleRef() });

            // A reference that does not parse falls back to the table's largest ID plus one.
            customers.SetItem(new CustomerDetail { CustomerRef = "X" });
            vehicles.SetItem(new VehicleDetail { VehicleRef = "X" });
            // Each table now holds two rows, so the largest ID is 2 and the fallback gives 0003
            // for both series.
            Assert.Equal(new[] { "CREF0003", "VREF0003" }, new[] { customers.NewCustomerRef(), vehicles.NewVehicleRef() });
        }

        /// <summary>Each reference series continues after its largest number once it outgrows its digits.</summary>
        [Fact]
        public void ReferencesPastTheirDigitsFollowTheLargest()
        {
            var context = TestDatabase.NewSqlCompact();
            var customers = new CustomerDetails(context);
            // Each series stores its longer number first and its widest shorter number second. As
            // text, "CREF9999" sorts after "CREF10000", so the next reference is right only if
            // numbers are compared by value.
            customers.SetItem(new CustomerDetail { CustomerRef = "CREF10000" });
            customers.SetItem(new CustomerDetail { CustomerRef = "CREF9999" });
            var vehicles = new VehicleDetails(context);
            vehicles.SetItem(new VehicleDetail { VehicleRef = "VREF10000" });
            vehicles.SetItem(new VehicleDetail { VehicleRef = "VREF9999" });
            var appointments = new BookAppointments(context);
            appointments.SetItem(new BookAppointment { AppointmentRef = "AREF10000" });
            appointments.SetItem(new BookAppointment { AppointmentRef = "AREF9999" });
            var invoices = new CustomerInvoice(context);
            // Invoice and work numbers have five digits, so their series steps from 99999 to
            // 100000 and then continues at 100001.
            invoices.SetItem(new CustomerInvoiceItem { InvoiceNumber = "INV100000" });
            invoices.SetItem(new CustomerInvoiceItem { InvoiceNumber = "INV99999" });
            var work = new WorkDetails(context);
            work.SetItem(new WorkDetail { WorkNumber = "WRK100000" });
            work.SetItem(new WorkDetail { WorkNumber = "WRK99999" });
            var staff = new StaffProfilesModel(context);
            staff.SetItem(new StaffProfile { StaffProfileRef = "SPREF10000" });
            staff.SetItem(new StaffProfile { StaffProfileRef = "SPREF9999" });
            // Every series must continue from its largest value plus one, keeping the longer width
            // it has grown to.
            Assert.Equal(new[] { "CREF10001", "VREF10001", "AREF10001", "INV100001", "WRK100001", "SPREF10001" },
                new[] { customers.NewCustomerRef(), vehicles.NewVehicleRef(), appointments.NewAppointmentRef(),
                    invoices.NewInvoiceNumber(), work.NewWorkNumberRef(), staff.NewStaffProfileRef() });
        }
    }
}
