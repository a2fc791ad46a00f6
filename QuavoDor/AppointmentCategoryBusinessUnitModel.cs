/*
 * Pairs an appointment category with a business unit. Both names are stored in Arabic and English,
 * and each is exposed in the language of the current setting.
 */
using QuavoDor.Helpers;

namespace QuavoDor
{
    public class AppointmentCategoryBusinessUnitModel
    {
        public int ID { get; set; }
        /// <summary>
        /// Nullable, so a pairing can exist with no PCC ID.
        /// </summary>
        public int? PCCID { get; set; }
        public int AppointmentCategoryID { get; set; }
        public string AppointmentCategoryName_Ar { get; set; }
        public string AppointmentCategoryName_En { get; set; }
        public int BusinessUnitID { get; set; }
        public string BusinessUnitName_Ar { get; set; }
        public string BusinessUnitName_En { get; set; }

        /// <summary>
        /// Only an exact "ar-EG" setting picks Arabic; "en-US", "ar" or null all fall back to
        /// English.
        /// </summary>
        public string AppointmentCategoryName => Settings.Language == "ar-EG" ? AppointmentCategoryName_Ar : AppointmentCategoryName_En;
        public string BusinessUnitName => Settings.Language == "ar-EG" ? BusinessUnitName_Ar : BusinessUnitName_En;
    }
}
