/*
 * Maps SkinLayout rows to the SkinLayouts table, using either a given context or a SQLContext
 * built from a login.
 */
using DatabaseInterface;
using DatabaseInterface.SQLDatabase;
using System.Runtime.Serialization.Formatters.Binary;

namespace CynoRel
{
	public class SkinLayouts : DatabaseModel<SkinLayout>
	{
		public SkinLayouts(IDatabaseContext db) : base(nameof(SkinLayouts), db)
		{ }

		public SkinLayouts(ILoginDetail databaseLogin) : this(new SQLContext(databaseLogin))
		{ }
	}
}
