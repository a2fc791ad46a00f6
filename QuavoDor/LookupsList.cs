/*
 * Groups several lookup lists in one object. Most are plain bilingual LookupResponse entries.
 * Appointment types and category-to-business-unit links use their own richer models.
 */
using System.Collections.Generic;

namespace QuavoDor
{
    public class LookupsList
    {
        public List<LookupResponse> IDNumberTypes { get; set; }
        public List<LookupResponse> PCCs { get; set; }
        public List<AppointmentType> AppointmentTypes { get; set; }
        public List<LookupResponse> AppointmnetCategories { get; set; }
        public List<LookupResponse> JobTitles { get; set; }
        public List<LookupResponse> ExperienceLevels { get; set; }
        public List<AppointmentCategoryBusinessUnitModel> AppointmentCategoryBusinessUnitModels { get; set; }
    }
}
