/*
 * Code-behind for the vehicle detail view that loads its markup and exposes its data context with
 * its view-model type.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.Views.Vehicle
{
    /// <summary>
    /// Interaction logic for VehicleDetailView.xaml
    /// </summary>
    public partial class VehicleDetailView 
    {
        public VehicleDetailView()
        {
            InitializeComponent();
           
            
        }
       

        /// <summary>
        /// Null whenever DataContext is not a VehicleDetailViewModel, including before one is
        /// assigned.
        /// </summary>
        public VehicleDetailViewModel DataModel => DataContext as VehicleDetailViewModel;
    }
}
