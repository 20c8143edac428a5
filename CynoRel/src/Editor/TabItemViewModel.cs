using TallaRio;

namespace CynoRel.Editor
{
    /// <summary>
    /// A tab of the skin editor; selecting it announces it, so the editor recompiles the skin.
    /// </summary>
    public class TabItemViewModel : ViewModel
    {
        public bool IsSelected
        {
            get { return GetValue<bool>(); }
            set
            {
                SetValue(value);
                if (value)
                    FireSelectionChanged(this);
            }
        }
    }
}
