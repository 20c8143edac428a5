using System.Linq;
using DatabaseInterface;

namespace QuaraRex.Model
{
    /// <summary>
    /// Booking table model that also hands out AREF references.
    /// </summary>
    public class BookAppointments : DatabaseModel<BookAppointment>
    {
        public BookAppointments(IDatabaseContext db) : base("BookAppointments", db)
        {
        }

        /// <summary>
        /// Same scheme as NewVehicleRef: the highest loaded ref plus one, else MAX(ID)+1, else 1;
        /// e.g. "AREF0009" stored gives "AREF0010".
        /// </summary>
        public string NewAppointmentRef()
        {
            int id = AppointmentRefID();
            if (id < 1)
            {
                using (var dt = DB.ExecuteSQL($"SELECT MAX(ID) as ID FROM {TableName}"))
                {
                    if (int.TryParse(dt.Rows[0]["ID"].ToString(), out id)) id++;
                    else
                        id = 1;
                }
            }

            return AppointmentRef(id);
        }

        public int AppointmentRefID()
        {
            string lastRef = _data.OrderBy(x => References.Order(x.AppointmentRef, "AREF")).LastOrDefault()?.AppointmentRef ?? string.Empty;
            int id = -1;
            if (int.TryParse(lastRef.Replace("AREF", ""), out id))
            {
                id++;
            }

            return id;
        }

        public static string AppointmentRef(int id) => string.Format("AREF{0:0000}", id);

        /// <summary>
        /// The booking that holds this work number, or null when there is none or the number is
        /// empty.
        /// </summary>
        public BookAppointment GetItemByWorkNumber(string workNumber)
        {
            if (string.IsNullOrEmpty(workNumber)) return null;
            return Data.FirstOrDefault(x => x.WorkNumber == workNumber);
        }
    }
}
