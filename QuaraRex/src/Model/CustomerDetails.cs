/*
 * Stores CustomerDetail rows in the CustomerDetails table and issues references of the form CREF
 * plus a zero-padded number. NewCustomerRef takes the next number from loaded rows via
 * CustomerRefID and queries the table only when that number is below 1.
 */
using System.Data;
using System.Linq;
using DatabaseInterface;
using DatabaseInterface.Default;
using DatabaseInterface.SQLDatabase;

namespace QuaraRex.Model
{
    public class CustomerDetails : DatabaseModel<CustomerDetail>
    {
        public CustomerDetails(IDatabaseContext db) : base("CustomerDetails", db)
        {
        }

        public CustomerDetails(DefaultLogin databaseLogin) : this(new SQLContext(databaseLogin))
        {
        }

        public string NewCustomerRef()
        {
            var refId = CustomerRefID();
            // An unparsable last ref yields 0 here, so this falls back to MAX(ID) + 1, or to 1
            // when MAX gives NULL on an empty table.
            if (refId < 1)
            {
                using (var dt = DB.ExecuteSQL("SELECT MAX(ID) as ID FROM " + TableName))
                {
                    if (int.TryParse(dt.Rows[0]["ID"].ToString(), out refId))
                    {
                        refId++;
                    }
                    else
                    {
                        refId = 1;
                    }
                }

            }


            return CustomerRef(refId);
        }

        public int CustomerRefID()
        {
            var lastRef = this._data.OrderBy(x => References.Order(x.CustomerRef, "CREF")).LastOrDefault()?.CustomerRef;
            if (lastRef == null)
            {
                lastRef = CustomerRef(0);
            }
            var id = -1;
            // TryParse sets id to 0 on failure; "CREF0041" gives 42, and no rows give CREF0000, so
            // 1.
            if (int.TryParse(lastRef.Replace("CREF", ""), out id))
            {
                id++;
            }

            return id;

        }

        public static string CustomerRef(int id)
        {
            // Pads to at least four digits, e.g. 7 gives CREF0007.
            return $"CREF{id:0000}";
        }

        public override int SetItem(CustomerDetail value)
        {
            return base.SetItem(value);
        }

        protected override bool CreateTable()
        {

            return base.CreateTable();
        }

    }
}
