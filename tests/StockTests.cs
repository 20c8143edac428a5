/*
 * Drives the product, supplier and staff-profile editors the way their views do, and checks what
 * they store or report. An editor reports an edit by raising the static
 * PropertyCollection.SelectionChanged event with a SelectedEventArg that carries the edited item.
 * LastEdit listens to that event only while one action runs and keeps the last item of the
 * requested type. Tests that store rows use the shared garage login. The stock grouping and
 * supplier tests need no database.
 */
using System;
using System.Linq;
using DatabaseInterface;
using QuaraRex.Model;
using QuaraRex.StaffProfiles;
using QuaraRex.StockViews;
using QuaraRex.StockViews.Controls;
using QuaraRex.SupplierViews.Controls;
using TallaRio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Products, suppliers and staff profiles through the editors' models and the program's data
    /// factory on the SQL Server Compact stand-in.
    /// </summary>
    public class StockTests
    {
        /// <summary>The last edit of type T an editor raises while the action runs.</summary>
        private static T LastEdit<T>(Action action) where T : class
        {
            // Stays null when the action raises no edit of type T, which the tests use to show
            // that loading an item raises nothing.
            T edited = null;
            // An event of another item type leaves the last match in place, because ?? falls back
            // to the earlier value.
            EventHandler<PropertyEventArgs> listener = (s, e) => edited = (e as SelectedEventArg<T>)?.Item ?? edited;
            PropertyCollection.SelectionChanged += listener;
            try
            {
                action();
            }
            finally
            {
                // The event is static, so the listener is removed even on failure; one left behind
                // would catch edits from later tests.
                PropertyCollection.SelectionChanged -= listener;
            }
            return edited;
        }

        [Fact]
        public void ProductEditorWorksOutTheRetailPriceAndTakesTheChosenSupplier()
        {
            TestDatabase.Garage();
            var suppliers = DatabaseFactory.Model<SupplierDetails>();
            var name = Guid.NewGuid().ToString("N");
            // SetItem returns each supplier's ID; the shared random suffix tells these two apart
            // from suppliers other tests store.
            int first = suppliers.SetItem(new SupplierDetail { SupplierName = "A" + name });
            int second = suppliers.SetItem(new SupplierDetail { SupplierName = "B" + name });
            var editor = new ProductCtrlModel();

            // Loading a product shows its own supplier and raises no edit.
            Assert.Null(LastEdit<StockItem>(() => editor.UpdateView(new StockItem { ID = 5, SupplierID = second, SupplierName = "B" + name, UnitTradePrice = 20, MarkUp = 25 })));
            // A loaded product selects its own supplier from the editor's list.
            Assert.Equal(second, editor.SelectedSupplier.ID);
            // The retail price is the trade price plus the markup percent, 20 + 25% = 25,
            // formatted to two decimals in the current culture.
            Assert.Equal(string.Format("{0:0.00}", 25.0), editor.UnitRetailPrice);

            // The markup is typed as text: 50% on a trade price of 20 gives 30, and the edit keeps
            // the loaded ID 5.
            var edited = LastEdit<StockItem>(() => editor.MarkUp = "50");
            Assert.Equal(new object[] { 5, 30.0 }, new object[] { edited.ID, edited.UnitRetailPrice });
            // Choosing a supplier copies both its ID and its name onto the product.
            edited = LastEdit<StockItem>(() => editor.SelectedSupplier = editor.SupplierList.Single(x => x.ID == first));
            Assert.Equal(new object[] { first, "A" + name }, new object[] { edited.SupplierID, edited.SupplierName });
        }

        [Fact]
        public void LabourItemHasNoDemandAlsoOnceStored()
        {
            TestDatabase.Garage();
            var editor = new ProductCtrlModel();
            editor.UpdateView(new StockItem { PartNumber = Guid.NewGuid().ToString("N"), QTYDemand = 4 });
            // Marking a product as labour replaces its demand of 4 with -1.
            var edited = LastEdit<StockItem>(() => editor.LabourItem = true);
            Assert.Equal(-1, edited.QTYDemand);

            var stock = DatabaseFactory.Model<StockList>();
            // After a store and read back, the labour flag and the -1 are both kept.
            var stored = stock.GetItem(stock.SetItem(edited));
            Assert.Equal(new object[] { true, -1 }, new object[] { stored.LabourItem, stored.QTYDemand });
        }

        [Fact]
        public void EmptyEditorsTakeTypingWithoutAnItem()
        {
            TestDatabase.Garage();
            // With no UpdateView call, typing still raises an edit whose new item has that one
            // field set.
            Assert.Equal("Brakes", LastEdit<StockItem>(() => new ProductCtrlModel().GroupName = "Brakes").GroupName);
            Assert.Equal("Acme", LastEdit<SupplierDetail>(() => new SupplierCtrlModel().SupplierName = "Acme").SupplierName);
        }

        [Fact]
        public void StockCollectionGroupsProductsAndShowsTheSelectedGroup()
        {
            var items = new[]
            {
                new StockItem { GroupName = "Brakes", PartNumber = "P2" },
                new StockItem { GroupName = "Filters", PartNumber = "F1" },
                new StockItem { GroupName = "Brakes", PartNumber = "P1" },
            };
            StockControlRootNode shown = null;
            // The callback is told which group node to show.
            var groups = new StockCollection(items, node => shown = node);

            // Groups are ordered by name, one per distinct name, so the two Brakes items make one
            // group.
            Assert.Equal(new[] { "Brakes", "Filters" }, groups.Select(x => x.GroupName));
            // Within a group, items are sorted by part number, so P1 comes before P2 although P2
            // came first.
            Assert.Equal(new[] { "P1", "P2" }, groups[0].Items.Select(x => x.PartNumber));
            // The first group is shown as soon as the collection is built.
            Assert.Same(groups[0], shown);
            groups[1].IsSelected = true;
            // The tree deselects the old node after selecting the new one.
            groups[0].IsSelected = false;
            // Deselecting the old node after the new one is chosen must not switch the view back.
            Assert.Same(groups[1], shown);
        }

        [Fact]
        public void SupplierEditorRaisesEditsCarryingTheSupplierID()
        {
            var editor = new SupplierCtrlModel();
            // Loading a supplier raises no edit.
            Assert.Null(LastEdit<SupplierDetail>(() => editor.UpdateView(new SupplierDetail { ID = 7, SupplierName = "Acme" })));

            // An edit carries the loaded ID and name along with the changed field.
            var edited = LastEdit<SupplierDetail>(() => editor.Telephone = "01234 567890");
            Assert.Equal(new object[] { 7, "Acme", "01234 567890" }, new object[] { edited.ID, edited.SupplierName, edited.Telephone });
        }

        [Fact]
        public void StaffProfileIsSavedWithTheNextReferenceAndReadBack()
        {
            TestDatabase.Garage();
            var profiles = DatabaseFactory.Model<StaffProfilesModel>();
            var surname = Guid.NewGuid().ToString("N");
            // NewStaffProfileRef gives the next free reference; a first name alone does not make a
            // valid profile.
            var added = new StaffDetailViewModel { StaffProfileRef = profiles.NewStaffProfileRef(), Firstname = "Ann" };
            Assert.False(added.IsProfileValid());
            added.Surname = surname;
            added.DateOfBirth = new DateTime(1990, 5, 17);
            added.HasLeft = true;
            Assert.True(added.IsProfileValid());

            int id = profiles.SetItem(added.GetProfile());
            // A reference is "SPREF" followed by a number, and the next one after storing this
            // profile is StaffProfileRef of that number plus one.
            int number = int.Parse(added.StaffProfileRef.Replace("SPREF", ""));
            Assert.Equal(StaffProfilesModel.StaffProfileRef(number + 1), profiles.NewStaffProfileRef());

            // Read back into the editor as the profile list shows it; only an edit marks it changed.
            var shown = new StaffDetailViewModel();
            shown.UpdateView(profiles.GetItem(id));
            Assert.Equal(new object[] { added.StaffProfileRef, "Ann", surname, new DateTime(1990, 5, 17), true },
                new object[] { shown.StaffProfileRef, shown.Firstname, shown.Surname, shown.DateOfBirth.Date, shown.HasLeft });
            // Loading fills the fields without marking the profile changed; the first field edit
            // does.
            Assert.False(shown.IsChanged);
            shown.Mobile = "07700 900123";
            Assert.True(shown.IsChanged);
        }
    }
}
