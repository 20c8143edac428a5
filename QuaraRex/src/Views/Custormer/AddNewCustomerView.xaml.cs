/*
 * Backs the window for entering a new customer. On load it creates a customer-detail control model
 * seeded with an empty CustomerDetail. Each idle tick copies that model's change state into
 * ApplyData. The apply command pushes the edits through the control model's Apply after the base
 * handling.
 */
using System;
using System.Windows;
using QuaraRex.Model;
using QuaraRex.Views.Custormer.Control;
using TallaRio;

namespace QuaraRex.Views.Custormer
{
    public class AddNewCustomerViewModel : WindowViewModel
    {
        public AddNewCustomerViewModel()
        {
        }

        protected override void ApplyExecute(object parameter)
        {
            base.ApplyExecute(parameter);
            CustomerDataContext.Apply();
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            CustomerDataContext = new CustomerDetailCtrlModel();
            CustomerDataContext.UpdateView(new CustomerDetail());
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // The control model is created only in OnWindowLoaded, so idle ticks before that find
            // it null and leave ApplyData unchanged.
            if (CustomerDataContext == null)
            {
                return;
            }

            ApplyData = CustomerDataContext.HasChanged();
        }

        public CustomerDetailCtrlModel CustomerDataContext
        {
            get => GetValue<CustomerDetailCtrlModel>("CustomerDataContext");
            set => SetValue("CustomerDataContext", value);
        }
    }

    public partial class AddNewCustomerView : Window
    {
        public AddNewCustomerView()
        {
            InitializeComponent();
        }

        public AddNewCustomerViewModel DataModel => DataContext as AddNewCustomerViewModel;
    }
}
