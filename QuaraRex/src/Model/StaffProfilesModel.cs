/*
 * Stores StaffProfile rows in the StaffProfiles table and issues references of the form SPREF plus
 * a zero-padded number. It follows the same scheme as CustomerDetails: the next number comes from
 * loaded rows, with a MAX(ID) query as fallback.
 */
using System.Data;
using System.Linq;
using DatabaseInterface;
using DatabaseInterface.Default;
using DatabaseInterface.SQLDatabase;

namespace QuaraRex.Model
{
    public class StaffProfilesModel : DatabaseModel<StaffProfile>
    {
        public StaffProfilesModel(IDatabaseContext db) : base("StaffProfiles",db)
        {
        }

        public StaffProfilesModel(DefaultLogin databaseLogin) : this(new SQLContext(databaseLogin))
        {
        }

        public string NewStaffProfileRef()
        {
            var refId = StaffProfileRefID();
            // Below 1 only when the last ref did not parse; then MAX(ID) + 1 is used, or 1 if MAX
            // is NULL.
            if (refId < 1) 
            {
                using (var dt = DB.ExecuteSQL("SELECT MAX(ID) as ID FROM " + this.TableName))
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


            return StaffProfileRef(refId);
        }

        public int StaffProfileRefID()
        {
            var last = this._data.OrderBy(x => References.Order(x.StaffProfileRef, "SPREF")).LastOrDefault();
            var profileRef = last?.StaffProfileRef;
            if (profileRef == null)
            {
                profileRef = StaffProfileRef(0);
            }
            var id = -1;
            // "SPREF0009" gives 10, and with no rows SPREF0000 gives 1; a failed parse leaves 0.
            if (int.TryParse(profileRef.Replace("SPREF", ""), out id))
            {
                id++;
            }

            return id;

        }

        public static string StaffProfileRef(int id)
        {
            return $"SPREF{id:0000}";
        }
    }
}
