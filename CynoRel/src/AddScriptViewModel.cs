using CynoRel.Properties;
using DatabaseInterface;
using TallaRio;
using System;

namespace CynoRel
{
    /// <summary>
    /// New skin dialog: the name the editor selects the new skin by. OK stores a skin of that name
    /// that starts from the demo markup and script.
    /// </summary>
    public class AddScriptViewModel : WindowViewModel
    {
        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            ApplyData = !string.IsNullOrEmpty(Name);
        }

        protected override void ApplyExecute(object parameter)
        {
            DatabaseFactory.Model<SkinLayouts>().SetItem(new SkinLayout
            {
                Name = Name,
                ClassName = "DemoViewModel",
                WPFScript = Resources.WPFDemoScriptModel,
                CSharpScript = Resources.DemoScriptModel
            });

            base.ApplyExecute(parameter);
        }

        public string Name { get { return Getstring(); } set { SetValue(value); } }
    }
}
