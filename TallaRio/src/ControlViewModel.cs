/*
 * A view model that routes the Loaded and Unloaded events of each control given to AddControl to
 * overridable methods, which do nothing here.
 */
using System.Windows;

namespace TallaRio
{
    public class ControlViewModel : ViewModel
    {
        public void AddControl(FrameworkElement control)
        {
            control.Loaded += Loaded;
            control.Unloaded += Unloaded;
        }
        protected virtual void Loaded(object sender, RoutedEventArgs e)
        {
        }
        protected virtual void Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
