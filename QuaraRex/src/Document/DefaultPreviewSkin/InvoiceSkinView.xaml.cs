/*
 * Code-behind for a user control that loads its XAML layout and gives typed access to its bound
 * view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.Document.DefaultPreviewSkin
{
    /// <summary>
    /// Interaction logic for InvoiceSkinView.xaml
    /// </summary>
    public partial class InvoiceSkinView : UserControl
    {
        public InvoiceSkinView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The `as` cast returns null when the DataContext is unset or is not an
        /// InvoiceSkinViewModel.
        /// </summary>
        public InvoiceSkinViewModel DataModel
        {
            get { return this.DataContext as InvoiceSkinViewModel; }
        }
    }
}
