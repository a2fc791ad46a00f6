/*
 * Holds the form data to register a person for a training program at a PCC. It includes the
 * person's identity and contact details, job title and experience level IDs, a suggested time
 * window and notes.
 */
using System;

namespace QuavoDor
{
    public class TrainingRegistration
    {
        public int PCCID { get; set; }
        /// <summary>
        /// Nullable, so "not stated" stays distinct from false.
        /// </summary>
        public bool? IsByTrainingDepartment { get; set; }
        public string TrainingDeptReferenceNumber { get; set; }
        public int IDNumberType { get; set; }
        public string IDNumber { get; set; }
        public string Name { get; set; }
        public string MobileNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public int JobTitleID { get; set; }
        public int ExperienceLevelID { get; set; }
        public int TrainingProgramID { get; set; }
        public DateTime SuggestedTimeFrom { get; set; }
        public DateTime SuggestedTimeTo { get; set; }
        public string Notes { get; set; }
    }
}
