/*
 * Holds the feedback for one appointment. Six short-valued ratings cover efficiency, completion
 * speed and professionalism, each rated for both clinic and reception, with free-text complaint
 * and suggestion fields.
 */
namespace QuavoDor
{
    public class AppointmentFeedback
    {
        public int AppointmentID { get; set; }
        public short PCCClinicEfficiency { get; set; }
        public short PCCClinicCompletionSpeed { get; set; }
        public short PCCClinicProfessionalism { get; set; }
        public short PCCReceptionEfficiency { get; set; }
        public short PCCReceptionCompletionSpeed { get; set; }
        public short PCCReceptionProfessionalism { get; set; }
        public string Complaint { get; set; }
        public string Suggestion { get; set; }
    }
}
