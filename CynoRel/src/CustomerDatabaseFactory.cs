/*
 * Login swaps the inherited _this instance for a new factory, and this factory's model setup
 * registers SkinLayouts after the base models.
 */
using DatabaseInterface;
using DatabaseInterface.SQLDatabase;

namespace CynoRel
{
	internal class CustomerDatabaseFactory : DatabaseFactory
	{
		protected CustomerDatabaseFactory(ILoginDetail databaseLogin) : base(databaseLogin)
		{ }

		protected override void SetupModel(ILoginDetail databaseLogin)
		{
			base.SetupModel(databaseLogin);
			Model<SkinLayouts>();
		}

		public static void Login(ILoginDetail databaseLogin)
		{
			_this = new CustomerDatabaseFactory(databaseLogin);
		}
	}
}
