/*
 * Turns one AppointmentDetail, given to the constructor, into display strings and flags a details
 * page can bind to. Nothing shows until LoadData copies the detail's fields. LoadData does no I/O,
 * so it needs no busy state. IsBooked and IsCompleteAndNotRated are worked out from the status ID
 * and the rating flag, so the page can decide which actions to offer. CancelAppointment hands a
 * cancellation straight to AppointmentService and returns its task for the caller to await.
 */
using System.Threading.Tasks;

namespace QuavoDor
{
    /// <summary>
    /// ViewModel for the appointment details page.
    /// </summary>
    public class MyAppointmentDetailsViewModel : ObservableObject
    {
        #region Members

        /// <summary>
        /// LoadData dereferences this without a check, so the constructor must be given a detail
        /// before LoadData is called.
        /// </summary>
        private readonly AppointmentDetail _appointmentDetail;
        private string _appointmentNumber;
        private string _appointmentDate;
        private string _appointmentTime;
        private string _businessUnitName;
        private string _category;
        private string _appointmentType;
        private string _personName;
        private string _status;
        private bool _isBooked;
        private bool _isCompleteAndNotRated;
        private bool _isLoading;

        #endregion

        #region Constructors

        public MyAppointmentDetailsViewModel(AppointmentDetail appointmentDetail) : base(false)
        {
            _appointmentDetail = appointmentDetail;
        }

        #endregion

        #region Properties

        public string AppointmentNumber
        {
            get { return _appointmentNumber; }
            set { SetProperty(ref _appointmentNumber, value); }
        }

        public string AppointmentDate
        {
            get { return _appointmentDate; }
            set { SetProperty(ref _appointmentDate, value); }
        }

        public string AppointmentTime
        {
            get { return _appointmentTime; }
            set { SetProperty(ref _appointmentTime, value); }
        }

        public string BusinessUnitName
        {
            get { return _businessUnitName; }
            set { SetProperty(ref _businessUnitName, value); }
        }

        public string Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }
        }

        public string AppointmentType
        {
            get { return _appointmentType; }
            set { SetProperty(ref _appointmentType, value); }
        }

        public string PersonName
        {
            get { return _personName; }
            set { SetProperty(ref _personName, value); }
        }

        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        /// <summary>
        /// Only a booked appointment can be cancelled.
        /// </summary>
        public bool IsBooked
        {
            get { return _isBooked; }
            set { SetProperty(ref _isBooked, value); }
        }

        /// <summary>
        /// Only a completed appointment that has not been rated yet can be rated.
        /// </summary>
        public bool IsCompleteAndNotRated
        {
            get { return _isCompleteAndNotRated; }
            set { SetProperty(ref _isCompleteAndNotRated, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the appointment the page was opened with; date and time are shown apart.
        /// </summary>
        public void LoadData()
        {
            AppointmentNumber = _appointmentDetail.AppointmentNumber;
            // Date and time are split from one value and formatted with the current culture. The
            // date is two-digit day, month, then four-digit year, joined by dashes. An appointment
            // at 14:30 shows "02:30 PM" in an English culture, as hh gives a 12-hour clock and tt
            // the culture's AM/PM designator.
            AppointmentDate = _appointmentDetail.AppointmentDateTime.ToString("dd-MM-yyyy");
            AppointmentTime = _appointmentDetail.AppointmentDateTime.ToString("hh:mm tt");
            BusinessUnitName = _appointmentDetail.BusinessUnitName;
            Category = _appointmentDetail.Category;
            AppointmentType = _appointmentDetail.AppointmentType;
            PersonName = _appointmentDetail.PersonName;
            Status = _appointmentDetail.Status;
            // StatusID is compared with the AppointmentStatus values, so a status matching neither
            // Booked nor Completed leaves both flags false and the page offers neither action.
            IsBooked = _appointmentDetail.StatusID == (int)AppointmentStatus.Booked;
            // A completed appointment already rated gives false, so rating is not offered a second
            // time.
            IsCompleteAndNotRated = _appointmentDetail.StatusID == (int)AppointmentStatus.Completed && !_appointmentDetail.IsRated;
            isDataLoaded = true;
        }

        /// <summary>
        /// Cancels the appointment whose ID is passed in, not necessarily the stored one. The task
        /// is returned unawaited, and IsBooked and Status are not updated here when it succeeds.
        /// </summary>
        public Task<ApiResponse<bool>> CancelAppointment(int appointmentID)
        {
            return new AppointmentService().CancelAppointment(appointmentID);
        }

        #endregion
    }
}
