/*
 * Binds StockItem rows to the StockList table through a given database context; its SetItem and
 * CreateTable overrides only defer to the base class.
 */
using DatabaseInterface;

namespace QuaraRex.Model
{
    public class StockList : DatabaseModel<StockItem>
    {
        public StockList(IDatabaseContext db) : base("StockList", db)
        {
        }

        public override int SetItem(StockItem value)
        {
            return base.SetItem(value);
        }

        protected override bool CreateTable()
        {
           
            return base.CreateTable();
        }
    }
}
