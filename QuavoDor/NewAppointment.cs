using System;

namespace QuavoDor
{
    /// <summary>
    /// Model that holds all required data to submit new appointment application
    /// </summary>
    public class NewAppointment
    {
        /// <summary>
        /// required
        /// </summary>
        public int BusinessUnitID { get; set; }

        /// <summary>
        /// required
        /// </summary>
        public int AppointmentTypeID { get; set; }

        /// <summary>
        /// required
        /// </summary>
        public DateTime AppointmentDateTime { get; set; }

        /// <summary>
        /// required
        /// </summary>
        public int AppointmentChannelID { get; set; }

        /// <summary>
        /// required only if this model used in backend admin system
        /// </summary>
        public int? IDNumberType { get; set; }

        /// <summary>
        /// required only if this model used in backend admin system
        /// </summary>
        public string IDNumber { get; set; }

        /// <summary>
        /// required only if this model used in backend admin system
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// required only if this model used in backend admin system
        /// </summary>
        public string SecondName { get; set; }

        /// <summary>
        /// required only if this model used in backend admin system
        /// </summary>
        public string ThirdName { get; set; }

        /// <summary>
        /// required only if this model used in backend admin system
        /// </summary>
        public string FourthName { get; set; }

        /// <summary>
        /// required
        /// </summary>
        public string MobileNumber { get; set; }
        /// <summary>
        /// Plain int, so an unset count is sent as 0 rather than omitted.
        /// </summary>
        public int NumberOfTests { get; set; }
        /// <summary>
        /// Nullable, so it can stay null, unlike BusinessUnitID, which is 0 when unset.
        /// </summary>
        public int? RelatedToBusinessUnitID { get; set; }
        public string RelatedToBusinessUnitLocation { get; set; }
        /// <summary>
        /// Requester fields carry no required note and stay null unless set.
        /// </summary>
        public string RequesterName { get; set; }
        public string RequesterEmail { get; set; }
        /// <summary>
        /// Held as text, so leading zeros and a plus sign are kept.
        /// </summary>
        public string RequesterContactNumber { get; set; }
    }
}
