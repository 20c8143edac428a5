using CynoRel.Editor;
using TallaRio;

namespace CynoRel.DataTables
{
    /// <summary>
    /// The skin editor's data panel: the compiled model of the selected skin node. Selecting the
    /// panel announces it, so the editor recompiles the skin.
    /// </summary>
    public class DataTableCtrlModel : ViewModel
    {
        private IScriptTreeNode _node;

        public override void UpdateView<T>(T item)
        {
            _node = item as IScriptTreeNode;
            UpdateView();
        }

        /// <summary>Takes the model instance of the last compile.</summary>
        public override void UpdateView()
        {
            Model = _node?.Control.Model.Control;
        }

        public object Model { get { return GetValue<object>(); } set { SetValue(value); } }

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
