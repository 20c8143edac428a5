using System.Windows.Interop;

namespace TallaRio
{
    public class ViewModel : ApplicationKey
    {
        public ViewModel()
        {
            // Raised by the dispatcher of the thread that made the view model whenever it is idle.
            ComponentDispatcher.ThreadIdle += OnIdle;
        }
        protected void StopIdle()
        {
            ComponentDispatcher.ThreadIdle -= OnIdle;
        }
        public virtual void UpdateView()
        {
        }
        public virtual void UpdateView<T>(T item)
        {
        }
    }
}
