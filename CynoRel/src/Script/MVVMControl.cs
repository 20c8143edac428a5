/*
 * Pairs a skin's XAML markup, handled by the WPFView base, with its compiled C# model in
 * CViewModel. It yields the built element with the model object as its DataContext, and Error
 * joins both halves' messages under section headers.
 */
using TallaRio;
using System.Windows;

namespace CynoRel.Script
{
    public class MVVMControl : WPFView
    {        
        private SkinLayout _skinLayout;

        /// <summary>
        /// The base constructor parses the markup before the model is compiled. The model gets no
        /// instance yet.
        /// </summary>
        public MVVMControl(SkinLayout skinLayout) : base(skinLayout.WPFScript)
        {
            _skinLayout = skinLayout;

            Model = new CViewModel(skinLayout);
        }

        /// <summary>
        /// Replaces the markup; bad markup throws here before View is read.
        /// </summary>
        public UIElement Create(string wPFscript)
        {
            GetControl(wPFscript);

            return View;
        }

        public void SetScript (string modelScript, CScriptItem[] cScriptItems)
        {
            Model.SetScript(modelScript, cScriptItems);
        }

        public void SetViewModel(object model)
        {
            Model.SetViewModel(model);
        }

       public ViewModel ViewModel => Model.Control as ViewModel;

        /// <summary>
        /// Parses Content again and rebinds it on each read, so every read gives a new element, or
        /// null on a markup error.
        /// </summary>
        public UIElement View => GetControl(Model) as UIElement;


        public CViewModel Model { get; }

        public string WPFScript => Content;

        public string CScript => Model.Content;

        /// <summary>
        /// With both parts failing, this gives "WPF Script\n &lt;markup message&gt;\n\nC# Script\n
        /// &lt;C# message&gt;". With neither failing it is an empty string.
        /// </summary>
        public override string Error
        {
            get
            {
                var str = string.Empty;

                if (!string.IsNullOrEmpty(base.Error))
                    str = ("WPF Script\n " + base.Error + "\n\n");

                if (!string.IsNullOrEmpty(Model.Error))
                    str = str + "C# Script\n " + Model.Error;
                return str;
            }
        }
    }
}
