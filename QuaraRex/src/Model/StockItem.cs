/*
 * Holds one stock row as a plain IDataRow with part, supplier, quantity and price fields, each
 * labelled by a Description or DisplayName attribute. Only LabourItem has logic: marking a row as
 * labour forces QTYDemand to -1.
 */
using DatabaseInterface;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Windows;

namespace QuaraRex.Model
{
    public class StockItem : IDataRow
    {
        private bool _labourItem;
        /// <summary>
        /// ID defaults to -1 rather than 0 until a value is assigned.
        /// </summary>
        [Description("PRIMARY KEY")]
        public int ID { get; set; } = -1;

        [Description("Supplier ID")]
        public int SupplierID { get; set; }

        [Description("Group Name")]
        public string GroupName { get; set; } = string.Empty;

        [Description("Location")]
        public string Location { get; set; } = string.Empty;

        [DisplayName("Supplier Name")]
        public string SupplierName { get; set; } = string.Empty;

        [Description("Part Number")]
        public string PartNumber { get; set; } = string.Empty;

        [Description("Description")]
        public string Description { get; set; } = string.Empty;

        [Description("Labour Item")]
        public bool LabourItem
        {
            get
            {
                return _labourItem;
            }
            set
            {
                _labourItem = value;
                // Setting true overwrites QTYDemand with -1, while setting false leaves QTYDemand
                // as it was. If both are assigned, the later assignment wins, so setting QTYDemand
                // after LabourItem = true replaces the -1.
                if (value)
                {
                    QTYDemand = -1;
                }
            }
        }

        [Description("Minimum Stock")]
        public int MinimumStock { get; set; }

        [Description("Maximum Stock")]
        public int MaximumStock { get; set; }

        [Description("Reorder Stock")]
        public int ReorderStock { get; set; }

        [Description("Qty in Stock")]
        public int QTYinStock { get; set; }

        [Description("Qty Demand")]
        public int QTYDemand { get; set; }

        [Description("Unit Trade Price")]
        public double UnitTradePrice { get; set; }

        [Description("Mark Up")]
        public double MarkUp { get; set; }

        [Description("Ubit Retail Price")]
        public double UnitRetailPrice { get; set; }
    }
}
