using System.Linq;
using DatabaseInterface;
using DatabaseInterface.Default;
using DatabaseInterface.Model;
using DatabaseInterface.SQLDatabase;
using DatabaseInterface.UIControls;
using DatabaseInterface.Views;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The log-in and user screens' models, on SQL Server Compact stand-in files; they share
    /// DatabaseLinks.Content, so they stay in this one class.
    /// </summary>
    public class DatabaseInterfaceViewsTests
    {
        /// <summary>
        /// New settings, as the program keeps them in Default.sdf, holding one connection to a new
        /// users database, selected.
        /// </summary>
        private static DefaultLogin UseNewSettings()
        {
            var settings = TestDatabase.SqlCompact();
            new SQLContext(settings).CreateDatabase();
            DatabaseLinks.Content.DefaultSettings = new DefaultLoginModel(settings);
            return AddConnection(true);
        }

        private static DefaultLogin AddConnection(bool selected)
        {
            var database = TestDatabase.NewSqlCompact();
            var login = new DefaultLogin { DatabaseType = DatabaseTypeEnum.SQLCompact, DataSource = database.DataSource, Password = "secret", IsSelected = selected };
            DatabaseLinks.Content.DefaultSettings.SetItem(login);
            return login;
        }

        [Fact]
        public void UserListCreatesTracksAndAppliesAChange()
        {
            UseNewSettings();
            var list = new LoginList(null, null);
            int id = list.Create(new UserLoginDetail { Username = "ann", Password = "pw", AppCode = "Mechanic", AccessLevel = AccesLevelEnum.Mechanic });
            var item = list.GetItems.Single();
            Assert.Equal(id, item.ID);
            Assert.False(list.HasChanged);

            item.AppCodeItem = "Accounts";
            Assert.True(list.HasChanged);
            list.Apply();
            Assert.False(list.HasChanged);

            var stored = new LoginList(null, null).GetItems.Single();
            Assert.Equal(new object[] { id, "ann", "pw", "Accounts", AccesLevelEnum.Accounts },
                new object[] { stored.ID, stored.Username, stored.Password, stored.AppCodeItem, stored.AccessLevel });
        }

        [Fact]
        public void LogInLetsTheFirstInThenChecksThePassword()
        {
            var selected = UseNewSettings();
            var other = AddConnection(false);
            var model = new UserLoginCtrlModel { UserName = "anyone", Password = "x" };
            Assert.Equal(selected.ID, model.DatabaseLogin.ID);

            model.DatabaseLogin = model.LoginList.Single(x => x.ID == other.ID);
            Assert.True(model.Login());
            Assert.Equal(new[] { "anyone", "" }, new[] { model.SelectedUser.Username, model.SelectedUser.AppCode });
            Assert.Equal(other.ID, DatabaseLinks.Content.DefaultSetting.ID);

            new LoginList(null, null).Create(new UserLoginDetail { Username = "ann", Password = "pw", AppCode = "MOT" });
            model.UserName = "ann";
            model.Password = "wrong";
            Assert.False(model.Login());
            Assert.Null(model.SelectedUser);
            model.Password = "pw";
            Assert.True(model.Login());
            Assert.Equal("MOT", model.SelectedUser.AppCode);
        }

        [Fact]
        public void AccessLevelFollowsItsNameAndTheRole()
        {
            var item = new LoginItem(new UserLoginDetail());
            item.AccessLevelString = "MOT";
            Assert.Equal(AccesLevelEnum.MOT, item.AccessLevel);
            item.AccessLevel = AccesLevelEnum.Mechanic;
            Assert.Equal("Mechanic", item.AccessLevelString);
            item.AppCodeItem = "Accounts";
            Assert.Equal(new object[] { AccesLevelEnum.Accounts, "Accounts" }, new object[] { item.AccessLevel, item.AccessLevelString });
            item.AppCodeItem = "Receptionist";
            Assert.Equal(new object[] { AccesLevelEnum.Administrator, "Administrator" }, new object[] { item.AccessLevel, item.AccessLevelString });
        }
    }
}
