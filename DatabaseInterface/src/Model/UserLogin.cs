using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DatabaseInterface.SQLDatabase;

namespace DatabaseInterface.Model
{
    /// <summary>
    /// Named as the roles that a user's AppCode holds.
    /// </summary>
    public enum AccesLevelEnum
    {
        Administrator = 0,
        MOT = 1,
        Mechanic = 2,
        Accounts = 3
    }

    public static class AccesLevelEnumList
    {
        public static Dictionary<string, AccesLevelEnum> Values { get; } =
            Enum.GetValues(typeof(AccesLevelEnum)).Cast<AccesLevelEnum>().ToDictionary(x => x.ToString());

        /// <summary>
        /// The level of a display string or a role name; any other text gives the first level.
        /// </summary>
        public static AccesLevelEnum Value(string text)
        {
            return text != null && Values.TryGetValue(text, out AccesLevelEnum level) ? level : default(AccesLevelEnum);
        }

        public static string Value(AccesLevelEnum level)
        {
            return Values.First(x => x.Value == level).Key;
        }
    }

    /// <summary>
    /// One user of a database.
    /// </summary>
    public class UserLoginDetail : IDataRow
    {
        [Description("PRIMARY KEY")]
        [DisplayName("ID")]
        public int ID { get; set; } = -1;

        [DisplayName("E Mail")]
        public string Email { get; set; } = string.Empty;

        [DisplayName("User Name")]
        public string Username { get; set; } = string.Empty;

        [DisplayName("Password")]
        public string Password { get; set; } = string.Empty;

        [DisplayName("Profile Ref")]
        public string ProfileRef { get; set; } = string.Empty;

        [DisplayName("App Code")]
        public string AppCode { get; set; } = string.Empty;

        [DisplayName("Access Level")]
        public AccesLevelEnum AccessLevel { get; set; }

        public string AccessLevelString
        {
            get => AccesLevelEnumList.Value(AccessLevel);
            set => AccessLevel = AccesLevelEnumList.Value(value);
        }
    }

    /// <summary>
    /// The users kept in a connection's database.
    /// </summary>
    public class UserLoginModel : DatabaseModel<UserLoginDetail>
    {
        public UserLoginModel(IDatabaseContext db) : base("UserLogins", db)
        {
        }

        public UserLoginModel(ILoginDetail databaseLogin) : this(new SQLContext(databaseLogin))
        {
        }
    }
}
