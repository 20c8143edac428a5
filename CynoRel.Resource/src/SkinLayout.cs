/*
 * Describes skin layout rows and a model bound to the "SkinLayouts" table name, which can be built
 * from an existing context or from login details. Each byte-array script property is a UTF-8 view
 * of a string field, so reading it encodes the current text and setting it replaces that text.
 */
using DatabaseInterface;
using DatabaseInterface.SQLDatabase;
using System.Windows;

namespace CynoRel.Resource
{
    public class SkinLayouts : DatabaseModel<SkinLayout>
    {
        public SkinLayouts(IDatabaseContext db) : base("SkinLayouts", db)
        {
        }
        /// <summary>
        /// Wraps the login in a SQLContext and chains to the context constructor, so both routes
        /// reach the same base call.
        /// </summary>
        public SkinLayouts(ILoginDetail databaseLogin) : this(new SQLContext(databaseLogin))
        {
        }
    }
    public class SkinLayout : IDataRow
    {
        [System.ComponentModel.DisplayName("ID")]
        [System.ComponentModel.Description("PRIMARY KEY")]
        public int ID { get; set; }
        [System.ComponentModel.Description("Name")]
        public string Name { get; set; }
        [System.ComponentModel.Description("Text Script")]
        public string TextScript { get; set; }
        [System.ComponentModel.Description("WPF Bytes")]
        public byte[] WPFBytes {
            // Recomputed on every read; for example, "é" encodes to two bytes.
            get => System.Text.Encoding.UTF8.GetBytes(WPFScript);
            set => WPFScript = System.Text.Encoding.UTF8.GetString(value); }
        /// <summary>
        /// Starts empty, so reading WPFBytes before any assignment gives an empty array.
        /// </summary>
        private string _wpfScript = "";
        public string WPFScript { get => _wpfScript; set => _wpfScript = value; }
        [System.ComponentModel.Description("Class Name")]
        public string ClassName { get; set; }
        [System.ComponentModel.Description("C# Bytes")]
        public byte[] CSharpBytes {
            get => System.Text.Encoding.UTF8.GetBytes(CSharpScript);
            set => CSharpScript = System.Text.Encoding.UTF8.GetString(value); }
        private string _cSharpScript = "";
        public string CSharpScript { get => _cSharpScript; set => _cSharpScript = value; }
        /// <summary>
        /// Stored as given and not derived from any text, so it stays null until assigned.
        /// </summary>
        [System.ComponentModel.DisplayName("Image Collection")]
        public byte[] ImageBytes { get; set; }
    }
}
