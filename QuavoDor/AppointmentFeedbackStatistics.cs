/*
 * Holds aggregated feedback for one business unit and appointment type, as the average of each of
 * the six AppointmentFeedback ratings.
 */
using System;

namespace QuavoDor
{
    public class AppointmentFeedbackStatistics
    {
        /// <summary>
        /// Float rather than short, so an average such as 3.5 is kept.
        /// </summary>
        public float AVGPCCClinicEfficiency { get; set; }
        public float AVGPCCClinicCompletionSpeed { get; set; }
        public float AVGPCCClinicProfessionalism { get; set; }
        public float AVGPCCReceptionEfficiency { get; set; }
        public float AVGPCCReceptionCompletionSpeed { get; set; }
        public float AVGPCCReceptionProfessionalism { get; set; }
        public String BusinessUnitName { get; set; }
        public int AppointmentTypeID { get; set; }
        public String AppointmentTypeName { get; set; }
    }
}
