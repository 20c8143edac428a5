using System.IO;
using CynoRel;
using DatabaseInterface;

namespace QuaraRex.Document.DefaultPreviewSkin
{
    /// <summary>
    /// The "JobSheet" skin this program ships (JobSheet/JobSheet.xaml and its C# 5 script
    /// JobSheet/JobSheetViewModel.cs, embedded as data): stored in SkinLayouts when a job sheet
    /// finds none, so the skin editor can change it from then on.
    /// </summary>
    public static class JobSheetSkin
    {
        public static SkinLayout Create()
        {
            var skinLayout = new SkinLayout
            {
                Name = "JobSheet",
                ClassName = "JobSheetViewModel",
                WPFScript = Read("JobSheet.xaml"),
                CSharpScript = Read("JobSheetViewModel.cs")
            };
            DatabaseFactory.Model<SkinLayouts>().SetItem(skinLayout);
            return skinLayout;
        }

        private static string Read(string name)
        {
            using (var reader = new StreamReader(typeof(JobSheetSkin).Assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
