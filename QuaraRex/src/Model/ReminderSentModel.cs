/*
 * Binds ReminderSent rows to the RemindersSent table, through either a given database context or a
 * SQLContext built from a login.
 */
using DatabaseInterface;
using DatabaseInterface.Default;
using DatabaseInterface.SQLDatabase;

namespace QuaraRex.Model
{
    public class ReminderSentModel : DatabaseModel<ReminderSent>
    {
        public ReminderSentModel(IDatabaseContext db) : base("RemindersSent", db)
        {
        }

        public ReminderSentModel(DefaultLogin databaseLogin) : this(new SQLContext(databaseLogin))
        {
        }
    }
}
