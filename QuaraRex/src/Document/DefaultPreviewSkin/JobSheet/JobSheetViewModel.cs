using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.Skins
{
    /// <summary>
    /// The model of the "JobSheet" skin (C# 5, compiled at run time): a booking's customer, vehicle
    /// and summary, and the work to do, one WorkDetail line each, which the job sheet window saves
    /// under the booking's work number.
    /// </summary>
    public class JobSheetViewModel : ViewModel, ISkinViewModel
    {
        private BookAppointment _appointment;
        private string _loaded;

        public override void UpdateView<T>(T item)
        {
            _appointment = item as BookAppointment;
            if (_appointment == null)
            {
                return;
            }

            VehicleDetail vehicle = DatabaseFactory.Model<VehicleDetails>().Data.FirstOrDefault(x => x.VehicleRef == _appointment.VehicleRef);
            Appointment = _appointment;
            Vehicle = vehicle == null ? string.Empty : vehicle.CarMake + " " + vehicle.CarModel;
            Lines = new ObservableCollection<WorkDetail>(DatabaseFactory.Model<WorkDetails>().Data
                .Where(x => !string.IsNullOrEmpty(_appointment.WorkNumber) && x.WorkNumber == _appointment.WorkNumber));
            _loaded = LinesText();
        }

        public BookAppointment Appointment { get { return GetValue<BookAppointment>(); } private set { SetValue(value); } }

        public string Vehicle { get { return Getstring(); } private set { SetValue(value); } }

        public ObservableCollection<WorkDetail> Lines { get { return GetValue<ObservableCollection<WorkDetail>>(); } private set { SetValue(value); } }

        public bool HasChanged { get { return Lines != null && LinesText() != _loaded; } }

        /// <summary>
        /// Nothing to do: the job sheet window saves the lines that GetCollection gives.
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// New lines take the booking's customer (ID and ref), vehicle (ID and ref) and date.
        /// </summary>
        public IEnumerable<T> GetCollection<T>()
        {
            CustomerDetail customer = DatabaseFactory.Model<CustomerDetails>().Data.FirstOrDefault(x => x.CustomerRef == _appointment.CustomerRef);
            VehicleDetail vehicle = DatabaseFactory.Model<VehicleDetails>().Data.FirstOrDefault(x => x.VehicleRef == _appointment.VehicleRef);
            foreach (WorkDetail line in Lines.Where(x => x.ID < 1))
            {
                line.CustomerID = customer == null ? 0 : customer.ID;
                line.CustomerRef = _appointment.CustomerRef;
                line.VehicleID = vehicle == null ? 0 : vehicle.ID;
                line.VehicleRef = _appointment.VehicleRef;
                line.CustomerName = _appointment.FirstName + " " + _appointment.Surname;
                line.CarRegNumber = _appointment.RegNumber;
                line.WorkDateTime = _appointment.AppointmentDateTime;
            }

            return Lines.OfType<T>().ToList();
        }

        private string LinesText()
        {
            return string.Join("\n", Lines.Select(x => x.Description));
        }
    }
}
