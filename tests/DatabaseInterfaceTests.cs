/*
 * Exercises the generic DatabaseModel against SQL Server Compact and MySQL through small row
 * types. It covers building a table from a type's properties, inserting with a new key, updating
 * by key, reloading, deleting rows and tables, and adding columns when a type gains properties.
 * Row types mark their key with a Description of PRIMARY KEY and name their columns with
 * DisplayName. Other cases cover DataTableModel rows, Guid columns, how ExecuteSQL maps nulls,
 * enum names and lists onto a plain class, and a refused .sdf password.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DatabaseInterface;
using DatabaseInterface.SQLDatabase;
using Xunit;

namespace Tests
{
    public enum Fuel { Petrol, Diesel }

    /// <summary>
    /// ID starts at -1 on a new row. SetItem on such a row inserts it and writes the new key back
    /// into ID, as the first test checks.
    /// </summary>
    public class CarV1 : IDataRow
    {
        [Description("PRIMARY KEY")]
        public int ID { get; set; } = -1;
        [DisplayName("Reg")]
        public string RegNumber { get; set; } = string.Empty;
        [DisplayName("Booked")]
        public DateTime Booked { get; set; } = DateTime.Today;
        [DisplayName("Fuel")]
        public Fuel Fuel { get; set; }
    }

    /// <summary>CarV1 with three properties added later.</summary>
    public class Car : CarV1
    {
        [DisplayName("Mileage")]
        public int Mileage { get; set; }
        [DisplayName("Price")]
        public double Price { get; set; }
        [DisplayName("Sold")]
        public bool Sold { get; set; }
    }

    /// <summary>
    /// Passes the table name and context to the base in the order it takes them, and exposes Clear
    /// as ClearRows. The table name comes from each test, so most tests use a fresh name from
    /// TestDatabase.NewTableName.
    /// </summary>
    public class Cars<T> : DatabaseModel<T> where T : class, IDataRow
    {
        public Cars(IDatabaseContext db, string table) : base(table, db)
        {
        }

        public void ClearRows() => Clear();
    }

    /// <summary>A row type whose key is declared last.</summary>
    public class Part : IDataRow
    {
        [DisplayName("Name")]
        public string Name { get; set; } = string.Empty;
        [Description("PRIMARY KEY")]
        public int ID { get; set; } = -1;
    }

    public class Tagged : IDataRow
    {
        [Description("PRIMARY KEY")]
        public int ID { get; set; } = -1;
        [DisplayName("Tag")]
        public Guid Tag { get; set; }
    }

    /// <summary>
    /// A plain class with no IDataRow and no attributes, filled straight from a SELECT by
    /// ExecuteSQL&lt;T&gt;. The initialisers are not type defaults, so the test can tell that nulls
    /// overwrite them; for example, Count goes from 5 to 0.
    /// </summary>
    public class ListedRow
    {
        public int Count { get; set; } = 5;
        public double Price { get; set; } = 5;
        public bool Sold { get; set; } = true;
        public string Name { get; set; } = "x";
        public byte[] Photo { get; set; }
        public Fuel Fuel { get; set; }
        public List<string> Tags { get; set; }
    }

    public class DatabaseInterfaceTests
    {
        [Theory]
        [InlineData(DatabaseTypeEnum.SQLCompact)]
        [InlineData(DatabaseTypeEnum.MySQL)]
        public void ModelCreatesInsertsUpdatesReloadsAndDeletes(DatabaseTypeEnum type)
        {
            var context = TestDatabase.Context(type);
            var table = TestDatabase.NewTableName("Cars");
            var model = new Cars<Car>(context, table);
            // Building the model is enough to create its table.
            Assert.True(context.TableExits(table));

            var car = new Car { RegNumber = "AB12 CDE", Booked = new DateTime(2024, 5, 6, 10, 30, 0), Fuel = Fuel.Diesel, Mileage = 1000, Price = 99.5 };
            int id = model.SetItem(car);
            // A second row, so the later GetItems check shows that the delete removed only the
            // first.
            int other = model.SetItem(new Car { RegNumber = "XY99 ZZZ" });
            Assert.True(id > 0);
            Assert.Equal(id, car.ID);
            Assert.NotEqual(id, other);

            car.Mileage = 2000;
            car.Sold = true;
            // With ID already set, SetItem updates that row and returns the same key instead of
            // inserting.
            Assert.Equal(id, model.SetItem(car));

            // A separate model reads the table afresh, so the values checked come from the
            // database, including the enum and the date with its time of day.
            var reloaded = new Cars<Car>(context, table);
            var stored = reloaded.Data.Single(x => x.ID == id);
            Assert.Equal(new object[] { "AB12 CDE", new DateTime(2024, 5, 6, 10, 30, 0), Fuel.Diesel, 2000, 99.5, true },
                new object[] { stored.RegNumber, stored.Booked, stored.Fuel, stored.Mileage, stored.Price, stored.Sold });
            Assert.Equal(2, reloaded.Data.Count());

            // The delete runs through the reloaded model, yet the first model's GetItem and
            // GetItems see the row gone, so they reflect the database rather than only what model
            // loaded.
            reloaded.DeleteItem(id);
            Assert.Null(model.GetItem(id));
            Assert.Equal(new[] { other }, model.GetItems().Select(x => x.ID));

            model.DeleteTable();
            Assert.False(context.TableExits(table));
        }

        [Theory]
        [InlineData(DatabaseTypeEnum.SQLCompact)]
        [InlineData(DatabaseTypeEnum.MySQL)]
        public void ModelWithItsKeyDeclaredLastInsertsAndUpdates(DatabaseTypeEnum type)
        {
            // Part declares ID after Name, so the key cannot be found by column position when the
            // insert or update is built.
            var model = new Cars<Part>(TestDatabase.Context(type), TestDatabase.NewTableName("Parts"));
            int id = model.SetItem(new Part { Name = "Brake pad" });
            model.SetItem(new Part { ID = id, Name = "Brake disc" });
            Assert.Equal("Brake disc", model.GetItem(id).Name);
            model.DeleteTable();
        }

        /// <summary>
        /// A table's own rows (DataTableModel): the key column last, and a column "D" whose name
        /// lies inside "ID", which an update changes.
        /// </summary>
        [Theory]
        [InlineData(DatabaseTypeEnum.SQLCompact)]
        [InlineData(DatabaseTypeEnum.MySQL)]
        public void TableRowWithItsKeyLastIsInsertedAndUpdated(DatabaseTypeEnum type)
        {
            // Only the SQL Server Compact case creates its database file here.
            var model = new DataTableModel(type == DatabaseTypeEnum.MySQL ? TestDatabase.MySql() : TestDatabase.SqlCompact());
            if (type == DatabaseTypeEnum.SQLCompact) model.DB.CreateDatabase();
            var rows = new System.Data.DataTable(TestDatabase.NewTableName("Parts"));
            rows.Columns.Add("D", typeof(int));
            rows.Columns.Add("Name", typeof(string));
            rows.Columns.Add("ID", typeof(int));
            model.DB.ExecuteSQL(model.DB.CreateTableScript(rows, "ID"));
            // The row is added with ID 0. The second SetItem, with D and Name changed, must update
            // this same row rather than add one, as the single stored row shows.
            var row = rows.Rows.Add(4, "Brake pad", 0);
            model.SetItem(row);
            row["D"] = 5;
            row["Name"] = "Brake disc";
            model.SetItem(row);
            var stored = model.GetTable(rows.TableName).Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal(new object[] { 5, "Brake disc" }, new[] { stored["D"], stored["Name"] });
            model.DB.DeleteTable(rows.TableName);
        }

        [Fact]
        public void MySqlModelStoresAGuid()
        {
            // Only MySQL is tried here, through a SQLContext built directly on its login.
            var model = new Cars<Tagged>(new SQLContext(TestDatabase.MySql()), TestDatabase.NewTableName("Tagged"));
            var tag = Guid.NewGuid();
            int id = model.SetItem(new Tagged { Tag = tag });
            Assert.Equal(tag, model.GetItem(id).Tag);
            model.DeleteTable();
        }

        [Fact]
        public void ClearDeletesEveryRow()
        {
            // Uses a new .sdf, so the fixed table name Cars meets no rows from other tests.
            var model = new Cars<Car>(TestDatabase.NewSqlCompact(), "Cars");
            model.SetItem(new Car { RegNumber = "AB12 CDE" });
            model.SetItem(new Car { RegNumber = "XY99 ZZZ" });
            model.ClearRows();
            Assert.Empty(model.GetItems());
        }

        /// <summary>A row another model (another writer) added is updated through this one.</summary>
        [Fact]
        public void UpdateOfARowLoadedElsewhereIsKept()
        {
            var context = TestDatabase.NewSqlCompact();
            var model = new Cars<Car>(context, "Cars");
            var other = new Cars<Car>(context, "Cars");
            int id = model.SetItem(new Car { RegNumber = "AB12 CDE" });
            // other was built before the insert, so this ID is new to it. The update must still go
            // to the existing row, leaving a single row with the new registration.
            other.SetItem(new Car { ID = id, RegNumber = "XY99 ZZZ" });
            Assert.Equal("XY99 ZZZ", other.Data.Single().RegNumber);
        }

        [Fact]
        public void ModelOnAMissingFileThrows()
        {
            // The login names an .sdf that was never created, and building a model on it must
            // throw.
            Assert.ThrowsAny<Exception>(() => new Cars<Car>(new SQLContext(TestDatabase.SqlCompact()), "Cars"));
        }

        [Fact]
        public void ConvertToListGivesDefaultsForNullsParsesEnumNamesAndSplitsLists()
        {
            var context = TestDatabase.NewSqlCompact();
            // Each NULL checks one mapping: numbers and bool take their defaults, a string becomes
            // empty, and a byte array becomes an empty array. 'diesel' matches the enum name
            // despite its case, and 'a| b||c' is split on the bar, trimmed and stripped of empty
            // parts, giving a, b, c.
            var row = context.ExecuteSQL<ListedRow>("SELECT NULL AS Count, NULL AS Price, NULL AS Sold, NULL AS Name, NULL AS Photo, "
                + "'diesel' AS Fuel, 'a| b||c' AS Tags").Single();
            Assert.Equal(0, row.Count);
            Assert.Equal(0d, row.Price);
            Assert.False(row.Sold);
            Assert.Equal("", row.Name);
            Assert.Empty(row.Photo);
            Assert.Equal(Fuel.Diesel, row.Fuel);
            Assert.Equal(new[] { "a", "b", "c" }, row.Tags);
        }

        [Fact]
        public void OldTableGetsTheColumnsOfNewProperties()
        {
            var context = TestDatabase.NewSqlCompact();
            // The old model creates the table with CarV1's columns only and stores one row. The
            // Car model on the same table name then has to add Mileage, Price and Sold.
            var oldModel = new Cars<CarV1>(context, "Cars");
            int id = oldModel.SetItem(new CarV1 { RegNumber = "AB12 CDE" });

            var model = new Cars<Car>(context, "Cars");
            var car = model.Data.Single();
            Assert.Equal("AB12 CDE", car.RegNumber);
            // Columns added after the row was stored read back as their type defaults.
            Assert.Equal(new object[] { 0, 0d, false }, new object[] { car.Mileage, car.Price, car.Sold });

            car.Price = 250;
            model.SetItem(car);
            // Writing and rereading Price shows the added column is a real, updatable column.
            Assert.Equal(250, model.GetItem(id).Price);
        }

        [Fact]
        public void WrongSdfPasswordIsRefused()
        {
            // After the file is created with a password, GetDataTable gives a table for that
            // password and null for any other.
            var login = TestDatabase.SqlCompact("secret");
            new SQLContext(login).CreateDatabase();
            Assert.NotNull(SqlCompactDatabase.GetDataTable(login));

            login.Password = "wrong";
            Assert.Null(SqlCompactDatabase.GetDataTable(login));
        }
    }
}
