/*
 * Stores job line items in a "WorkDetails" table, generates work numbers of the form WRK plus at
 * least five digits, and looks rows up by work number. Numbering follows the same steps as the
 * vehicle references: the next number comes from the highest WorkNumber among the rows in _data.
 * When that result is below 1, the table's largest ID plus one is used instead. Several WorkDetail
 * rows can share one work number, which is why the lookup returns a sequence. Each row computes
 * its own VAT-inclusive Total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using DatabaseInterface;
using DatabaseInterface.Default;
using DatabaseInterface.SQLDatabase;

namespace QuaraRex.Model
{
    public class WorkDetails : DatabaseModel<WorkDetail>
    {
        public WorkDetails(IDatabaseContext db): base("WorkDetails", db)
        {
        }

        public WorkDetails(DefaultLogin databaseLogin) : this(new SQLContext(databaseLogin))
        {
        }

        public string NewWorkNumberRef()
        {
            int id = this.WorkNumberRefID();
            // For example, if the highest number in _data is "WRK00041", the method returns
            // "WRK00042". With no parsable number, a table whose largest ID is 7 gives "WRK00008",
            // and an empty table gives "WRK00001".
            if (id < 1)
            {
                using (var dt = this.DB.ExecuteSQL($"SELECT MAX(ID) as ID FROM {this.TableName}"))
                {
                    if (int.TryParse(dt.Rows[0]["ID"].ToString(), out id)) id++;
                    else
                        id = 1;
                }

            }

            return WorkNumberRef(id);
        }

        public int WorkNumberRefID()
        {
            WorkDetail last = _data.OrderBy(x => References.Order(x.WorkNumber, "WRK")).LastOrDefault();

            string lastRef = last?.WorkNumber ?? string.Empty;
            int id = -1;
            // A failed parse leaves id at 0, not -1, and NewWorkNumberRef treats 0 the same as any
            // other value below 1.
            if (int.TryParse(lastRef.Replace("WRK", ""), out id))
            {
                id++;
            }

            return id;
        }

        public static string WorkNumberRef(int id) => string.Format("WRK{0:00000}", id);

        public WorkDetail GetItem(string workNumber)
        {
            // Returns null when no row matches the work number.
            return GetItems(workNumber).FirstOrDefault();
        }

        public IEnumerable<WorkDetail> GetItems(string workNumber)
        {
            // Single quotes in workNumber are doubled to keep the SQL literal intact; a null
            // workNumber becomes an empty literal.
            return this.DB.ExecuteSQL<WorkDetail>($"SELECT * FROM {this.TableName}" +
                $"         WHERE WorkNumber = '{workNumber?.Replace("'", "''")}'" );
        }
       
        public override int SetItem(WorkDetail value)
        {
            return base.SetItem(value);
        }

        protected override bool CreateTable()
        {
            return base.CreateTable();
        }
    }


    public class WorkDetail: IDataRow
    {
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("Vehicle ID")]
        public int VehicleID { get; set; }

        [DisplayName("Vehicle Ref")]
        public string VehicleRef { get; set; } = string.Empty;

        [DisplayName("Car Reg Number")]
        public string CarRegNumber { get; set; } = string.Empty;

        [DisplayName("Customer ID")]
        public int CustomerID { get; set; }

        [DisplayName("Customer Ref")]
        public string CustomerRef { get; set; } = string.Empty;

        [DisplayName("Customer Name")]
        public string CustomerName { get; set; } = string.Empty;

        [DisplayName("Work Date Time")]
        public DateTime WorkDateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Read-only display text in the current culture's long date form.
        /// </summary>
        public string WorkDate => WorkDateTime.ToLongDateString();
        

        [DisplayName("Work Number")]
        public string WorkNumber { get; set; } = string.Empty;

        [DisplayName("Part Number")]
        public string PartNumber { get; set; } = string.Empty;

        [DisplayName("Description")]
        public string Description { get; set; } = string.Empty;

        [DisplayName("Supplier Invoice Number")]
        public string SupplierInvoice { get; set; } = string.Empty;

        [DisplayName("Mot Completed By")]
        public string MOTCompletedBy { get; set; } = string.Empty;

        [DisplayName("Mechanic")]
        public string Mechanic { get; set; } = string.Empty;

        [DisplayName("Qty")]
        public int Qty { get; set; }

        [DisplayName("double Qty")]
        public double DQty { get; set; }

        [DisplayName("Unit Price")]
        public double UnitPrice { get; set; }

        [DisplayName("VAT")]
        public double VAT { get; set; }

        [DisplayName("Total")]
        public double Total
        {
            get
            {
                try
                {
                    // DQty takes precedence, and the integer Qty is used only when DQty is exactly
                    // 0. VAT is a percentage. For example, Qty 2, DQty 0, UnitPrice 10 and VAT 20
                    // give a preVAT of 20 and a VAT amount of 4, so Total is 24.00.
                    double qty = DQty == 0 ? this.Qty : DQty;
                    double preVAT = UnitPrice * qty;
                    double vatAmount = this.VAT == 0 ? 0 : preVAT * this.VAT / 100;
                    return Math.Round(preVAT + vatAmount, 2);
                }
                catch (Exception)
                { }
                return 0;
            }

            // The setter discards any assignment, so Total is always recomputed from the other
            // fields.
            set { }
        }

        public double SummaryTotal { get; set; }
        public string InvoiceNumber { get; set; } = string.Empty;

    }
}
