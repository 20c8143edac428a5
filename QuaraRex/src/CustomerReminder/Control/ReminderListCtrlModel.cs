/*
 * Lists vehicles whose MOT or service date from last year, moved on one year, falls within a
 * chosen window, together with their customers, so reminder texts can be sent and recorded.
 * UpdateRemainderList rebuilds the rows from the vehicle, customer and sent-reminder data, so
 * SelectFrom and SelectTo must be set before it runs. The send command opens a send window and
 * hands it SetDatabase as a callback. SetDatabase replaces the stored record and turns
 * IsEnableMessage off, which keeps the command disabled until the window closes and the list
 * reloads.
 */
using DatabaseInterface;
using QuaraRex.CustomDataGrid;
using QuaraRex.Model;
using NNSMSControls.Views;
using TelriLia.Packets;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.CustomerReminder.Control
{
    public class ReminderListCtrlModel : ViewModel
    {
        #region Fields

        RemainderEnum _filterBy;
        ReminderSentModel _reminderSentDB;

        #endregion

        #region Constructor

        public ReminderListCtrlModel(RemainderEnum filterBy)
        {
            SendCommand = new Command(SendCommandExecute, SendCommandCanExecute);

            _filterBy = filterBy;

            ReminderList = new ObservableCollection<CustomerReminderDetail>();

            _reminderSentDB = DatabaseFactory.Model<ReminderSentModel>();

            SetColumns();
        }
        #endregion


        #region Public/ Override methods
        /// <summary>
        /// SendCommandCanExecute reads these two properties, so a change to either one makes the
        /// command query again.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "IsEnableMessage":
                case "SendMessage":
                    SendCommand.RaiseCanExecute();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Command properies

        public Command SendCommand { get; set; }

        #endregion

        #region Command Handlers

        /// <summary>
        /// The send window is modeless and owned by the main window. SendSMS gets the reminder rows
        /// and SetDatabase as its callback, and the list reloads only when the window closes.
        /// </summary>
        public async void SendCommandExecute(object parameter)
        {
            SendCollectionView send = new SendCollectionView
            {
                Owner = Application.Current.MainWindow
            };
            send.Closed += OnSendClosed;
            send.Show();
            await send.SendSMS(ReminderList, SetDatabase);
        }

        void OnSendClosed(object sender, EventArgs e)
        {
            (sender as SendCollectionView).Closed -= OnSendClosed;
            UpdateRemainderList();
        }

        public bool SendCommandCanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(SendMessage) && IsEnableMessage;
        }
        #endregion

        #region Helper Methods
        public void UpdateRemainderList()
        {
            // Rows are reloaded into the same collection. The Where runs before OrderBy, so the
            // due-date sort sees only vehicles with a customer ref and a non-empty date that
            // passed CompareDate. SendMessage starts as the last non-empty stored message, or
            // failing that comes from a matched record. A vehicle with no record gets a fresh
            // ReminderSent for SetDatabase to fill.
            ReminderList.Clear();
            //Copy last sent message to send message
            SendMessage = DatabaseFactory.Model<ReminderSentModel>().Data.LastOrDefault(x => !string.IsNullOrEmpty(x.MessageSent))?.MessageSent;


            foreach (var vehicle in DatabaseFactory.Model<VehicleDetails>().Data.Where(x => !string.IsNullOrEmpty(x.CustomerRef) && CompareDate(_filterBy == RemainderEnum.MOT ? x.MOTdate : x.Servicedate)).OrderBy(x => DueDateTime(x)))
            {
                var customer = DatabaseFactory.Model<CustomerDetails>().Data.Where(x => x.CustomerRef == vehicle.CustomerRef).FirstOrDefault();
                var status = _reminderSentDB.Data.Where(x => x.VehicleID == vehicle.ID && x.CustomerID == vehicle.CustomerID && x.RemainderType == _filterBy).FirstOrDefault();

                //Set last sent item from the enties
                if (status != null && string.IsNullOrEmpty(SendMessage))
                    SendMessage = status.MessageSent;

                ReminderList.Add(new CustomerReminderDetail(_filterBy, customer, vehicle));
                ReminderList.Last().SentMesage = SMSSent(status?.DateSent);
                ReminderList.Last().SentStatus = status ?? new ReminderSent();
            }
            //Set send button and sent checkbox if any reminder entry found on database
            IsEnableMessage = true;
            // The header flags are written by name, not through their setters, which would
            // overwrite every row's flag. Each flag is true when any row has it set.
            SetValue<bool>("IsSendChecked", ReminderList.FirstOrDefault(x => x.SendMesage) != null);
            SetValue<bool>("IsSentChecked", ReminderList.FirstOrDefault(x => x.SentMesage) != null);
            NotifyPropertyChanged("ReminderList");
        }
        private void SetDatabase(SMSPacket packet)
        {
            // Only CustomerReminderDetail packets are recorded. The old record is removed by the
            // ID in SentStatus and then rewritten with the vehicle, customer and type. The message
            // goes into both the record and the packet, and the date is stored as a short date
            // string that SMSSent later parses back.
            if (!(packet is CustomerReminderDetail remainder)) return;

            _reminderSentDB.DeleteItem(remainder.SentStatus.ID);

            IsEnableMessage = false;
            remainder.SentStatus.VehicleID = remainder.Vehicle.ID;
            remainder.SentStatus.CustomerID = remainder.Vehicle.CustomerID;
            remainder.SentStatus.RemainderType = _filterBy;

            remainder.SentStatus.MessageSent = packet.Message = SendMessage;
            remainder.SentStatus.DateSent = DateTime.Now.ToShortDateString();

            _reminderSentDB.SetItem(remainder.SentStatus);
        }

        private void SetColumns()
        {
            // The two checkbox columns are editable and 50 pixels wide. The text columns are
            // read-only and go through the five-argument TextColumn, so their widths are star
            // shares: 150 against 200 is 3 to 4.
            this.ColumnCollection = new ObservableCollection<DataGridColumn>
            {
                NNDataGridColumn.CheckBoxColumn("Send", "SendMesage", 50, true, false),
                NNDataGridColumn.CheckBoxColumn("Sent", "SentMesage", 50, true, false),
                NNDataGridColumn.TextColumn("Due Date", "DueDate", 150, true, true),
                NNDataGridColumn.TextColumn("Customer", "ContactName", 200, true, true),
                NNDataGridColumn.TextColumn("Vehicle", "Model", 100, true, true),
                NNDataGridColumn.TextColumn("Car Reg", "RegNumber", 100, true, true),
                NNDataGridColumn.TextColumn("Mobile", "Mobile", 100, true, true),
                NNDataGridColumn.TextColumn("Home number", "Telephone", 100, true, true),
            };
        }

        bool SMSSent(string date)
        {
            // Null or empty means never sent. Otherwise only a date in the current calendar year
            // counts, so a reminder sent last year shows unticked.
            if (string.IsNullOrEmpty(date)) return false;
            return Convert.ToDateTime(date).Year == DateTime.Now.Year;
        }

        /// <summary>
        /// Only dates from exactly last year count: the year gap must be 1. For example, with the
        /// current year 2024, a due date of 3 May 2023 becomes 3 May 2024 and is kept if that lies
        /// between SelectFrom and SelectTo inclusive; dates from this year, a later year, or two or
        /// more years back are rejected.
        /// </summary>
        bool CompareDate(string dueDate)
        {
            if (string.IsNullOrEmpty(dueDate)) return false;

            var vDate = Convert.ToDateTime(dueDate);
            var span = DateTime.Now.Year - vDate.Year;
            if (span != 1) return false;

            // span is always 1 here. A leap-day date from last year moves to 28 February, because
            // AddYears keeps the day valid.
            vDate = vDate.AddYears(span);

            return !(DateTime.Compare(vDate, SelectFrom) < 0 ||
                DateTime.Compare(SelectTo, vDate) < 0);
        }

        DateTime DueDateTime(VehicleDetail vehicle)
        {
            // Moves any due date into the current year for sorting, whatever the gap. It needs a
            // non-empty date, which the filter before OrderBy ensures.
            var vDate = Convert.ToDateTime(_filterBy == RemainderEnum.MOT ? vehicle.MOTdate : vehicle.Servicedate);
            return vDate.AddYears(DateTime.Now.Year - vDate.Year);
        }
        #endregion

        #region Properties

        public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }
        public ObservableCollection<CustomerReminderDetail> ReminderList { get => GetValue<ObservableCollection<CustomerReminderDetail>>(); set => SetValue(value); }
        public bool IsEnableMessage { get => GetValue<bool>(); set => SetValue(value); }
        public DateTime SelectFrom { get => GetValue<DateTime>(); set => SetValue(value); }
        public DateTime SelectTo { get => GetValue<DateTime>(); set => SetValue(value); }
        public string SendMessage { get => GetValue<string>(); set => SetValue(value); }
        /// <summary>
        /// The setter sets every row's SendMesage and replaces ReminderList with a new collection
        /// of the same items. The row flags are plain auto-properties that raise no change notice,
        /// so the new collection is what makes the grid show the new values. IsSentChecked does the
        /// same for SentMesage.
        /// </summary>
        public bool IsSendChecked
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                var reminder = new List<CustomerReminderDetail>();
                foreach (var item in ReminderList)
                {
                    item.SendMesage = value;
                    reminder.Add(item);
                }
                ReminderList = new ObservableCollection<CustomerReminderDetail>(reminder);
            }
        }
        public bool IsSentChecked
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                var reminder = new List<CustomerReminderDetail>();
                foreach (var item in ReminderList)
                {
                    item.SentMesage = value;
                    reminder.Add(item);
                }
                ReminderList = new ObservableCollection<CustomerReminderDetail>(reminder);
            }
        }
        #endregion

    }

    /// <summary>
    /// One reminder row: an SMS packet for a vehicle and its customer, who may be missing. filterBy
    /// decides whether the MOT or the service date is used.
    /// </summary>
    public class CustomerReminderDetail : SMSPacket
    {
        #region Fields
        CustomerDetail _customer;
        RemainderEnum _filterBy;
        #endregion

        public CustomerReminderDetail(RemainderEnum filterBy, CustomerDetail customer, VehicleDetail vehicle)
        {
            _filterBy = filterBy;
            _customer = customer;
            Vehicle = vehicle;
        }

        #region Properties
        /// <summary>
        /// Reads always return CustomerRef. A value set here goes to the base property and is not
        /// read back.
        /// </summary>
        public override string ProfileRef { get => this.CustomerRef; set => base.ProfileRef = value; }
        /// <summary>
        /// Joins the customer ref and registration with " : ", so R1 and X1 give "R1 : X1". With no
        /// customer, the text starts with the separator.
        /// </summary>
        public string CustomerRef => $"{_customer?.CustomerRef ?? string.Empty} : {RegNumber}";
        public override bool SendMesage { get; set; }
        public override bool SentMesage { get; set; }
        public override string ContactName => _customer?.ContactName;
        public string FirstName => _customer?.FirstName;
        public string Surname => _customer?.Surname;
        public string Mobile => _customer?.Mobile;
        public override string PhoneNumber { get => _customer?.Mobile; set => base.PhoneNumber = value; }
        public string Telephone => _customer?.Telephone;
        public string Model => Vehicle.CarMake;
        public string RegNumber => Vehicle.RegNumber;
        public string DueDate => DueDateTime.ToLongDateString();

        public DateTime DueDateTime
        {
            get
            {
                var vDate = Convert.ToDateTime(_filterBy == RemainderEnum.MOT ? Vehicle.MOTdate : Vehicle.Servicedate);
                // Moves the due date into the current year whatever year it was, so a date three
                // years back gains three years. DueDate formats this as a long date in the current
                // culture.
                return vDate.AddYears(DateTime.Now.Year - vDate.Year);
            }
        }

        public ReminderSent SentStatus { get; set; }

        public VehicleDetail Vehicle { get; }

        #endregion
    }
}
