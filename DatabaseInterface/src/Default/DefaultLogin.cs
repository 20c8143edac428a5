/*
 * Holds one stored connection row and the table model that keeps these rows in the DefaultLogins
 * table, through an SQLContext made from a login. The attributes give each property its display
 * name, and the ID's description marks it as the key. A new row starts with ID -1 and empty
 * strings. Select moves the selected flag to one row by rewriting each stored row whose flag is
 * wrong.
 */
using System.ComponentModel;
using System.Linq;
using DatabaseInterface.SQLDatabase;

namespace DatabaseInterface.Default
{
    /// <summary>
    /// One database connection, as kept in the default settings database.
    /// </summary>
    public class DefaultLogin : ILoginDetail
    {
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("Database Type")]
        public DatabaseTypeEnum DatabaseType { get; set; }

        [DisplayName("Location")]
        public string Location { get; set; } = string.Empty;

        [DisplayName("Selected")]
        public bool IsSelected { get; set; }

        [DisplayName("IP")]
        public string IP { get; set; } = string.Empty;

        [DisplayName("Port")]
        public string Port { get; set; } = string.Empty;

        [DisplayName("Data Source")]
        public string DataSource { get; set; } = string.Empty;

        [DisplayName("User Name")]
        public string UserName { get; set; } = string.Empty;

        [DisplayName("Password")]
        public string Password { get; set; } = string.Empty;

        [DisplayName("App Code")]
        public string AppCode { get; set; } = string.Empty;

        [DisplayName("App Key")]
        public string AppKey { get; set; } = string.Empty;
    }

    /// <summary>
    /// The stored connections.
    /// </summary>
    public class DefaultLoginModel : NNDatabaseModel<DefaultLogin>
    {
        public DefaultLoginModel(ILoginDetail databaseLogin) : base("DefaultLogins", new SQLContext(databaseLogin))
        {
        }

        /// <summary>
        /// Makes the stored login the selected one, the connection the program uses; any other
        /// stops being selected.
        /// </summary>
        public void Select(DefaultLogin login)
        {
            login.IsSelected = true;
            // The Where keeps only wrong rows, meaning other rows that are selected or login's own
            // stored row left unselected, and flipping each one fixes it. With stored rows 1
            // (selected), 2 and 3 and login ID 3, rows 1 and 3 are flipped and saved and row 2 is
            // untouched. If login's ID is not stored, every row ends unselected. ToList fixes the
            // list before SetItem writes.
            foreach (var item in GetItems().Where(x => x.IsSelected != (x.ID == login.ID)).ToList())
            {
                item.IsSelected = !item.IsSelected;
                SetItem(item);
            }
        }
    }
}
