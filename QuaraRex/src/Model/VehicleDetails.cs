/*
 * Stores vehicle rows in a "VehicleDetails" table and generates sequential vehicle references of
 * the form VREF plus at least four digits. NewVehicleRef first derives the next number from the
 * highest reference among the rows in _data. Only when that result is below 1 does it fall back to
 * the table's largest ID plus one. GetCustomerVehicle queries the table directly by customer
 * reference.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using DatabaseInterface;
using DatabaseInterface.Default;
using DatabaseInterface.SQLDatabase;

namespace QuaraRex.Model
{
    public class VehicleDetails : DatabaseModel<VehicleDetail>
    {
        public VehicleDetails(IDatabaseContext db): base("VehicleDetails", db)
        {
        }

        /// <summary>
        /// Builds an SQLContext from the login and passes it to the IDatabaseContext constructor.
        /// </summary>
        public VehicleDetails(DefaultLogin databaseLogin) : this( new SQLContext(databaseLogin))
        {
        }

        public string NewVehicleRef()
        {
            int id = this.VehicleRefID();
            // This is the fallback when no parsable reference is found. For example, on an empty
            // table MAX(ID) returns NULL, the parse fails and id becomes 1, giving "VREF0001"; if
            // the largest ID is 9, id becomes 10, giving "VREF0010".
            if (id < 1)
            {
                using(var dt = this.DB.ExecuteSQL($"SELECT MAX(ID) as ID FROM {this.TableName}"))
                {
                    if (int.TryParse(dt.Rows[0]["ID"].ToString(), out id)) id++;
                    else
                        id = 1;
                }
                   
            }

            return VehicleRef(id);

        }

        public int VehicleRefID()
        {
            // Rows are sorted by References.Order with the "VREF" prefix and the last one is taken
            // as the latest reference; LastOrDefault gives null when _data is empty.
            VehicleDetail last = _data.OrderBy(x => References.Order(x.VehicleRef, "VREF")).LastOrDefault();

            string lastRef = last?.VehicleRef ?? string.Empty;
            int id = -1;
            // When the parse fails, int.TryParse sets id to 0 and overwrites the -1, so an empty
            // or non-numeric reference returns 0. For example, "VREF0042" parses to 42 and the
            // method returns 43.
            if(int.TryParse(lastRef.Replace("VREF", ""), out id))
            {
                id++;
            }

            return id ;
        }

        /// <summary>
        /// The number is padded to at least four digits, and larger numbers are not cut, so 12345
        /// gives "VREF12345".
        /// </summary>
        public static string VehicleRef(int id) => string.Format("VREF{0:0000}", id) ;
        

        public VehicleDetail[] GetCustomerVehicle(CustomerDetail customer)
        {
            // Single quotes in CustomerRef are doubled to keep the SQL string literal intact; a
            // null CustomerRef produces '' and so matches rows whose reference is empty.
            return this.DB.ExecuteSQL<VehicleDetail>($"SELECT * FROM {this.TableName}" +
                $"         WHERE CustomerRef = '{customer.CustomerRef?.Replace("'", "''")}'").ToArray();
        }

        public override int SetItem(VehicleDetail value)
        {
            return base.SetItem(value);
        }

        protected override bool CreateTable()
        {
            return base.CreateTable();
        }
    }


    public class VehicleDetail: IDataRow
    {
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("Customer ID")]
        public int CustomerID { get; set; } = -1;

        [DisplayName("Customer Ref")]
        public string CustomerRef { get; set; } = string.Empty;

        [DisplayName("Vehicle Ref")]
        public string VehicleRef { get; set; } = string.Empty;

        [DisplayName("Car Make")]
        public string CarMake { get; set; } = string.Empty;

        [DisplayName("Car Model")]
        public string CarModel { get; set; } = string.Empty;

        [DisplayName("Reg Number")]
        public string RegNumber { get; set; } = string.Empty;

        [DisplayName("VI Number")]
        public string VINnumber { get; set; } = string.Empty;

        [DisplayName("Engine Number")]
        public string EngineNumber { get; set; } = string.Empty;

        [DisplayName("Mileage")]
        public string Mileage { get; set; } = string.Empty;

        /// <summary>
        /// These date fields are strings, formatted in the current culture when the object is
        /// constructed.
        /// </summary>
        [DisplayName("MOT Date")]
        public string MOTdate { get; set; }  = DateTime.Now.ToShortDateString();

        [DisplayName("MOT value")]
        public double MOTValue { get; set; } 

        [DisplayName("Service Date")]
        public string Servicedate { get; set; } = DateTime.Now.ToShortDateString();

        [DisplayName("Fuel")]
        public double Fuel { get; set; }

        [DisplayName("Schedule date time")]
        public string Scheduledate { get; set; } = DateTime.Now.ToShortDateString();

        public DateTime ScheduleDateTime
        {
            // The text is parsed with the current culture and throws FormatException if
            // Scheduledate is not a recognisable date; the setter drops the time of day.
            get => DateTime.Parse(Scheduledate);

            set => Scheduledate = value.ToShortDateString();
        }

        [DisplayName("Comment")]
        public string Comment { get; set; } = string.Empty;
    }
}
