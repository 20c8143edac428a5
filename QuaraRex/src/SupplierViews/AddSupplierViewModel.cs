/*
 * Holds the supplier name for an add-supplier dialog, which may close only when that name is
 * non-empty and then closes with a true result.
 */
using TallaRio;

namespace QuaraRex.SupplierViews
{
    public class AddSupplierViewModel : WindowViewModel
    {
        protected override bool CloseCanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(SupplierName);
        }

        public override void CloseExecute(object parameter)
        {
            // DialogResult is set first so the base close sees the true result.
            base.DialogResult = true;
            base.CloseExecute(parameter);
        }

        #region Constructor

        public AddSupplierViewModel()
        {

        }

        #endregion Constructor

        #region Properties

        public string SupplierName
        {
            get { return base.Getstring("SupplierName"); }
            set
            {
                base.SetValue("SupplierName", value);
                // Both commands are re-queried after each change because their availability
                // depends on the name.
                base.ApplyCommand.RaiseCanExecute();
                base.CloseCommand.RaiseCanExecute();
            }
        }

        #endregion Properties
    }
}
