/*
 * Describes one booked appointment. It carries both display text and numeric IDs for status, type
 * and category, plus the person, the business unit, an optional price and whether it was rated.
 */
using System;

namespace QuavoDor
{
    public class AppointmentDetail
    {
        public int ID { get; set; }
        public string AppointmentNumber { get; set; }
        public string Status { get; set; }
        public int StatusID { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string BusinessUnitName { get; set; }
        public string AppointmentType { get; set; }
        public int AppointmentTypeID { get; set; }
        /// <summary>
        /// Nullable, so "no estimate" stays distinct from a price of zero.
        /// </summary>
        public decimal? EstimatedPrice { get; set; }
        public string PersonName { get; set; }
        public bool IsRated { get; set; }
        public string Category { get; set; }
        public int CategoryID { get; set; }
    }
}
