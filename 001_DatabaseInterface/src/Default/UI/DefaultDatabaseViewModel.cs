using TallaRio;

namespace DatabaseInterface.Default.UI
{
    /// <summary>
    /// The connections kept in the default settings database of the given login.
    /// </summary>
    public class DefaultDatabaseViewModel : WindowViewModel
    {
        public override void UpdateView<T>(T item)
        {
            DefaultModel = new DefaultLoginModel(item as ILoginDetail);
        }

        public DefaultLoginModel DefaultModel { get; set; }
    }
}
