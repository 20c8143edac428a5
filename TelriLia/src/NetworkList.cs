using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace TelriLia
{
    #region Network List
    /// <summary>
    ///     Collection to handle the network changes
    /// </summary>
    public class NetworkList : List<NetworkItem>
    {
        #region Singleton
        /*-------------------------------------------------------------------*/
        /*  Singleton                                                        */
        /*-------------------------------------------------------------------*/
        /// <summary>
        ///     Singleton Variable
        /// </summary>
        private static NetworkList _me;

        /// <summary>
        ///     Create the Singleton
        /// </summary>
        private NetworkList()
        {
            // The list starts with whatever the shared AvailableComputers instance already holds,
            // before the first timer tick.
            AddRange(_availableComputers);

            // The DispatcherTimer ticks on the dispatcher of the thread that first reads List. The
            // first check runs after 500 ms, and later checks run every 2 s (set after each
            // check).
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += (sender, e) => CheckNetworkStatus();
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _dispatcherTimer.Start();
        }

        /// <summary>
        ///     Destroy the Singleton
        /// </summary>
        ~NetworkList()
        {
        }

        /// <summary>
        ///     Events that is called when the network change status is changed
        /// </summary>
        public event EventHandler<NetworkArg> ChangeStatus;
        #endregion

        #region Helper Method
        /*-------------------------------------------------------------------*/
        /*  Helper Methods                                                   */
        /*-------------------------------------------------------------------*/
        /// <summary>
        ///     Clear the network list
        /// </summary>
        public void ClearList()
        {
            // The timer is stopped so a tick cannot rebuild the list while it is being cleared and
            // refilled. It is restarted after the change event, unless a check is still awaited:
            // that check restarts it when it ends, so no second check runs beside it.
            _dispatcherTimer.Stop();
            // A check still running on a worker thread refills this list under the same lock.
            lock (_availableComputers)
            {
                Clear();
                _availableComputers.ClearList();
                // Null entries are never copied into this list, here or in CheckNetworkStatus.
                AddRange(_availableComputers.Where(x => x != null));
            }
            ChangeStatus?.Invoke(this, new NetworkArg(true));
            if (!_isChecking)
            {
                _dispatcherTimer.Start();
            }
        }

        /// <summary>
        ///     Event called when the network status has changed
        /// </summary>
        public async void CheckNetworkStatus()
        {
            // Stopping the timer prevents overlapping checks while the awaited task runs. The
            // timer is only restarted once the task finishes or fails.
            _dispatcherTimer.Stop();
            _isChecking = true;

            try
            {
                // The check runs on a worker thread, so ChangeStatus handlers are raised off the
                // dispatcher thread.
                await Task.Factory.StartNew(() =>
                {
                    // Check if the found list matches the new computers
                    var query = _availableComputers.Where(x => x != null);
                    bool changed;
                    // Compare and save the new list under the lock ClearList takes
                    lock (_availableComputers)
                    {
                        // Only the count is compared. A different set of computers with the same
                        // count is reported as unchanged.
                        changed = query.Count() != Count;
                        if (changed)
                        {
                            Clear();
                            AddRange(query);
                        }
                    }

                    if (changed)
                    {
                        // Notify that the list has changed
                        ChangeStatus?.Invoke(this, new NetworkArg(true));
                    }
                    else
                    {
                        // Notify that the list is unchanged
                        ChangeStatus?.Invoke(this, new NetworkArg(false));
                    }

                    // Seconds is the whole-seconds part of the interval. On the first run (500 ms)
                    // it is 0, so GetStatus is skipped. After the interval is set to 2 s it is 2,
                    // so GetStatus runs on every later check.
                    if (_dispatcherTimer.Interval.Seconds>1)
                    {
                        // Get the status after the list is set
                        _availableComputers.GetStatus();
                    }
                });
            }
            catch (Exception)
            {
            }

            // Any failure in the check is swallowed, so polling continues here at the 2 s
            // interval.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
            _isChecking = false;
            _dispatcherTimer.Start();
        }
        #endregion

        #region Properties
        /*-------------------------------------------------------------------*/
        /*  Properties                                                       */
        /*-------------------------------------------------------------------*/
        /// <summary>
        ///     Get or create the singleton instance
        /// </summary>
        public static NetworkList List => _me ?? (_me = new NetworkList());

        /// <summary>
        ///     Get the computer network properties
        /// </summary>
        public static NetworkItem HostNetwork => AvailableComputers.LocalIP;
        #endregion

        #region Variables
        /// <summary>
        ///     Timer that checks the network status
        /// </summary>
        private DispatcherTimer _dispatcherTimer;

        /// <summary>
        ///     True while a network check is awaited
        /// </summary>
        private bool _isChecking;

        /// <summary>
        ///     The available computers on the network
        /// </summary>
        private static readonly AvailableComputers _availableComputers = new AvailableComputers();
        #endregion
    }
    #endregion
}
