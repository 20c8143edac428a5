using System.Linq;
using DatabaseInterface;

namespace QuaraRex.Model
{
    /// <summary>
    /// Invoice table model (rows of CustomerInvoiceItem) that also hands out INV numbers.
    /// </summary>
    public class CustomerInvoice : DatabaseModel<CustomerInvoiceItem>
    {
        public CustomerInvoice(IDatabaseContext db) : base("CustomerInvoice", db)
        {
        }

        /// <summary>
        /// Same scheme as NewWorkNumberRef: the highest loaded number plus one, else MAX(ID)+1,
        /// else 1; e.g. "INV00041" stored gives "INV00042".
        /// </summary>
        public string NewInvoiceNumber()
        {
            int id = InvoiceNumberID();
            if (id < 1)
            {
                using (var dt = DB.ExecuteSQL($"SELECT MAX(ID) as ID FROM {TableName}"))
                {
                    if (int.TryParse(dt.Rows[0]["ID"].ToString(), out id)) id++;
                    else
                        id = 1;
                }
            }

            return InvoiceNumber(id);
        }

        public int InvoiceNumberID()
        {
            string lastRef = _data.OrderBy(x => References.Order(x.InvoiceNumber, "INV")).LastOrDefault()?.InvoiceNumber ?? string.Empty;
            int id = -1;
            if (int.TryParse(lastRef.Replace("INV", ""), out id))
            {
                id++;
            }

            return id;
        }

        public static string InvoiceNumber(int id) => string.Format("INV{0:00000}", id);
    }
}
