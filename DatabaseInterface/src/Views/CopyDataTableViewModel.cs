/*
 * Copies the checked tables of one database tab into another and shows progress for each table. On
 * load it records both tab names, then builds one ProgressItem per checked source table on a
 * background task. Each item is added through the dispatcher because the collection is bound to
 * the UI. Once all items exist, every copy starts in parallel and the code waits for all of them
 * before refreshing the destination tab. Cancel is enabled only when no item is still running.
 */
using TallaRio;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace DatabaseInterface.Views
{
    public class CopyDataTableViewModel : WindowViewModel
    {
        public CopyDataTableViewModel()
        {
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            if (ProgressList == null) return;

            // Re-queries Cancel on each idle tick so the button reflects IsDone values set by
            // worker threads.
            CancelCommand.RaiseCanExecute();
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);

            FromName = FromItem?.Name;
            ToName = ToItem?.Name;

            SetProgressList();
        }


        protected override bool CancelCanExecute(object parameter)
        {
            if (ProgressList == null) return true;

            // Closing is blocked while any copy is unfinished; with an empty list, Any is false
            // and closing is allowed.
            return !ProgressList.Any(x => x.IsDone == false);
        }

        private async void SetProgressList()
        {
            ProgressList = new ObservableCollection<ProgressItem>();

            await Task.Run(() =>
            {
                foreach (var table in FromItem.DatabaseContext.TableList.Where(x => x.IsChecked))
                {
                    DispatchService.Invoke(() =>
                    {
                        // Constructing a ProgressItem drops and recreates its destination table,
                        // so this happens once per table on the UI thread, before any copy starts.
                        ProgressList.Add(new ProgressItem(ToItem.DatabaseContext, table));
                        NotifyPropertyChanged(nameof(ProgressList));
                    });
                    DispatchService.DoEvents();
                }
            });

            await RunAsync( );
        }

        private async Task RunAsync()
        {
            await Task.Run(() =>
            {
                CopyTo();
            });
        }

        private void CopyTo()
        {
            if (ToItem == null) return;

            var copies = new System.Collections.Generic.List<Task>();
            foreach (var progress in ProgressList)
            {
                copies.Add(progress.StartAsync());
            }
            // Blocks this background thread, not the UI, so UpdateView runs only after the last
            // table finishes.
            Task.WaitAll(copies.ToArray());

            ToItem.UpdateView();
        }

        public ObservableCollection<ProgressItem> ProgressList
        {
            get { return GetValue<ObservableCollection<ProgressItem>>(); }
            set { SetValue(value); }
        }


        public TabViewModel FromItem
        {
            get { return GetValue<TabViewModel>(); }
            set { SetValue(value); }
        }

        public TabViewModel ToItem
        {
            get { return GetValue<TabViewModel>(); }
            set { SetValue(value); }
        }

        public string FromName
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string ToName
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
    }
}
