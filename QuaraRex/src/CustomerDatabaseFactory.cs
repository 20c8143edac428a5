/*
 * Creates the application's database factory and fills its model list. Login replaces the shared
 * _this instance with a new factory built from the given login. SetupModel runs the base setup
 * first and then calls Model<T> once for each of the eight record types.
 */
using DatabaseInterface;
using DatabaseInterface.SQLDatabase;
using QuaraRex.Model;

namespace QuaraRex
{
    public class CustomerDatabaseFactory : DatabaseFactory
    {
        protected CustomerDatabaseFactory(ILoginDetail databaseLogin) : base(databaseLogin)
        {
        }
        protected override void SetupModel(ILoginDetail databaseLogin)
        {
            base.SetupModel(databaseLogin);

            Model<CustomerDetails>();
            Model<VehicleDetails>();
            Model<WorkDetails>();
            Model<CustomerInvoice>();
            Model<StockList>();
            Model<SupplierDetails>();
            Model<BookAppointments>();
            Model<StaffProfilesModel>();
        }
        /// <summary>
        /// The constructor is protected, so this is the only way to create an instance, and each
        /// call replaces the previous one.
        /// </summary>
        public static void Login(ILoginDetail databaseLogin)
        {
            _this = new CustomerDatabaseFactory(databaseLogin);
        }
    }
}
