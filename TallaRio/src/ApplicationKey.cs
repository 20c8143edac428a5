namespace TallaRio
{
    /// <summary>
    /// The program's name, which the data layer builds its folders from, and the application code
    /// and key that a view model carries.
    /// </summary>
    public class ApplicationKey : PropertyCollection
    {
        public static string AppName { get; set; }
        public string AppCode
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string AppKey
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
    }
}
